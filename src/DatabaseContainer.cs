/*
 * Entity Framework context exposing the feed and feed-item sets.
 */
namespace GUI
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public partial class DatabaseContainer : DbContext
    {
        public DatabaseContainer()
            : base("name=DatabaseContainer")
        {
        }
    
        /// <summary>
        /// Throwing stops code-first model building, so the mapping comes from the model named by
        /// the "DatabaseContainer" connection string.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<Feed> FeedSet { get; set; }
        public virtual DbSet<FeedItem> FeedItemSet { get; set; }
    }
}
