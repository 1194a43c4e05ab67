/*
 * Runs FeedHandler against RSS served by a local TestServer, first reading a feed's title,
 * description, favicon and image, then refreshing it. Each test gets a fresh server whose root
 * page links an icon and which also serves a logo, and each test adds its own feed.xml. xUnit
 * creates one instance per test and calls Dispose after it, so servers do not outlive their test.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace GUI.Tests {
    public class FeedHandlerTests : IDisposable {
        private readonly TestServer server = new TestServer();
        private readonly byte[] icon = { 0, 1, 2, 3, 250 };
        private readonly byte[] image = { 9, 8, 7 };

        public FeedHandlerTests() {
            server.Add("/", "<html><head><link rel=\"shortcut icon\" href=\"/img/site.ico\"></head><body></body></html>");
            server.Files["/img/site.ico"] = icon;
            server.Files["/img/logo.png"] = image;
        }

        public void Dispose() {
            server.Dispose();
        }

        /// <summary>
        /// Wraps channel content in an RSS 2.0 document titled News whose channel link points at
        /// the server root, the page that carries the icon link.
        /// </summary>
        private string Rss(string channel) {
            return "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>News</title><link>" + server.Url + "</link>"
                + channel + "</channel></rss>";
        }

        /// <summary>
        /// The image url points at /img/logo.png, whose bytes the tests expect back as Base64 in
        /// Feed.Image.
        /// </summary>
        private string ImageElement() {
            return "<image><url>" + server.Url + "img/logo.png</url><title>News</title><link>" + server.Url + "</link></image>";
        }

        #region add a feed
        [Fact]
        public void GetFeedInformationReadsTitleDescriptionFaviconAndImage() {
            server.Add("/feed.xml", Rss("<description>All the news</description>" + ImageElement()));

            Feed feed = FeedHandler.GetFeedInformation(server.Url + "feed.xml");

            Assert.Equal(server.Url + "feed.xml", feed.URL);
            Assert.Equal("News", feed.Title);
            Assert.Equal("All the news", feed.Description);
            Assert.Equal(Convert.ToBase64String(icon), feed.Favicon);
            Assert.Equal(Convert.ToBase64String(image), feed.Image);
        }

        [Fact]
        public void FeedWithoutDescriptionStillGetsFaviconAndImage() {
            server.Add("/feed.xml", Rss(ImageElement()));

            Feed feed = FeedHandler.GetFeedInformation(server.Url + "feed.xml");

            Assert.Null(feed.Description);
            Assert.Equal(Convert.ToBase64String(icon), feed.Favicon);
            Assert.Equal(Convert.ToBase64String(image), feed.Image);
        }

        [Fact]
        public void UrlWithoutFeedGivesFeedTitledWithUrl() {
            // missing.xml is not in Files, so the server answers 404. The feed still comes back,
            // titled with its URL and with no description or favicon.
            Feed feed = FeedHandler.GetFeedInformation(server.Url + "missing.xml");

            Assert.Equal(server.Url + "missing.xml", feed.Title);
            Assert.Null(feed.Description);
            Assert.Null(feed.Favicon);
        }
        #endregion

        #region refresh
        [Fact]
        public async Task UpdateFeedAddsNewItemsOnce() {
            // Item a has a +05:00 offset, b has no description and c has no date, so the optional
            // fields are covered.
            server.Add("/feed.xml", Rss(
                "<item><guid>a</guid><title>A</title><description>Sum A</description><pubDate>Mon, 02 Jan 2023 10:00:00 +0500</pubDate></item>"
                + "<item><guid>b</guid><title>B</title><pubDate>Tue, 03 Jan 2023 10:00:00 -0800</pubDate></item>"
                + "<item><guid>c</guid><title>C</title><description>Sum C</description></item>"));
            var feed = new Feed { URL = server.Url + "feed.xml" };

            Assert.Equal(3, FeedHandler.UpdateFeed(feed));

            Assert.Equal(new[] { "a", "b", "c" }, feed.FeedItem.Select(i => i.OriginalID));
            FeedItem a = feed.FeedItem.First();
            Assert.Equal("A", a.Title);
            Assert.Equal("Sum A", a.Summary);
            // The expected date is the offset instant converted to local time, so 10:00 at +05:00,
            // which is 05:00 UTC, is shown in the machine's zone.
            Assert.Equal(new DateTimeOffset(2023, 1, 2, 10, 0, 0, TimeSpan.FromHours(5)).LocalDateTime, a.PublishDate);
            Assert.Null(feed.FeedItem.ElementAt(1).Summary);
            Assert.Equal("Sum C", feed.FeedItem.Last().Summary);

            // A second refresh of unchanged content returns 0 and leaves three items, so items
            // already present are not added again.
            Assert.Equal(0, FeedHandler.UpdateFeed(feed));
            Assert.Equal(3, feed.FeedItem.Count);

            // Unread counts the items whose Read is false. Marking one read lowers it from 3 to 2.
            Assert.Equal(3, feed.Unread);
            a.Read = true;
            Assert.Equal(2, feed.Unread);

            // The refresh thread leaves the feed alone; the new items join it on the caller's thread.
            var other = new Feed { URL = feed.URL };
            // The context is swapped only around the call, so UpdateFeedAsync captures
            // PostedCallbacks while the test itself goes on under its own context.
            var own = SynchronizationContext.Current;
            var caller = new PostedCallbacks();
            SynchronizationContext.SetSynchronizationContext(caller);
            Task<int> update = FeedHandler.UpdateFeedAsync(other);
            SynchronizationContext.SetSynchronizationContext(own);
            // Take blocks until the continuation is posted. The feed must still be empty at that
            // point, which shows the fetch left it untouched.
            Action resume = caller.Posted.Take();
            Assert.Empty(other.FeedItem);
            // Running the posted callback plays the caller's thread: it adds the items and lets
            // the task finish with 3.
            resume();
            Assert.Equal(3, await update);
            Assert.Equal(feed.FeedItem.Select(i => i.OriginalID), other.FeedItem.Select(i => i.OriginalID));
        }
        #endregion

        /// <summary>
        /// Keeps what is posted to it until the test runs it, as a window's thread would.
        /// </summary>
        private class PostedCallbacks : SynchronizationContext {
            public readonly BlockingCollection<Action> Posted = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback d, object state) {
                // The base class would queue the callback to the thread pool; this override only
                // stores it, and nothing runs until the test invokes it.
                Posted.Add(() => d(state));
            }
        }
    }
}
