/*
 * Checks that the Entity Framework model behind DatabaseContainer yields a create script with both
 * tables, their columns and the feed foreign key. It also checks that adding a feed with a child
 * item tracks the item as Added too. The constructor runs before each test and registers the
 * SqlClient provider factory first.
 */
using System.Data.Common;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using Xunit;

namespace GUI.Tests {
    public class DatabaseContainerTests {
        public DatabaseContainerTests() {
            // .NET Framework lists SqlClient in machine.config; here the test registers it.
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", SqlClientFactory.Instance);
        }

        [Fact]
        public void ModelYieldsTheCreateScriptOfBothTables() {
            using (var db = new DatabaseContainer()) {
                // CreateDatabaseScript returns the DDL text for the model, and the asserts below
                // match the SQL Server spelling of it.
                string script = ((IObjectContextAdapter)db).ObjectContext.CreateDatabaseScript();

                Assert.Contains("create table [dbo].[FeedSet]", script);
                Assert.Contains("create table [dbo].[FeedItemSet]", script);
                foreach (var column in new[] { "[Title]", "[URL]", "[Description]", "[Image]", "[Favicon]",
                                               "[OriginalID]", "[Summary]", "[PublishDate]", "[Read]" }) {
                    Assert.Contains(column, script);
                }
                Assert.Contains("foreign key ([FeedId]) references [dbo].[FeedSet]([Id])", script);

                var feed = new Feed();
                feed.FeedItem.Add(new FeedItem());
                db.FeedSet.Add(feed);
                // Only the feed is passed to Add, so the item being Added shows that EF follows
                // the FeedItem collection into the graph.
                Assert.Equal(EntityState.Added, db.Entry(feed.FeedItem.Single()).State);
            }
        }
    }
}
