using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.ServiceModel.Syndication;
using System.Net;

namespace GUI {
    class FeedHandler {
        /// <summary>
        /// sets up the information about a feed
        /// </summary>
        public static Feed GetFeedInformation(string url) {
            var f = new Feed { URL = url, Title = url };


            try {
                using (XmlReader reader = XmlReader.Create(url)) {
                    SyndicationFeed feed = SyndicationFeed.Load(reader);
                    reader.Close();

                    // A feed without a description leaves it empty; with no image url, the download
                    // below, the last step, throws and leaves Image empty.
                    f.Title = feed.Title.Text;
                    f.Description = feed.Description?.Text;
                    var furl = (from l in feed.Links where (l.RelationshipType == "alternate") select l.Uri.AbsoluteUri).LastOrDefault();
                    // The site page from the last alternate link is tried first, then the feed url
                    // itself.
                    f.Favicon = FaviconParser.Load(furl);
                    if(string.IsNullOrEmpty(f.Favicon))
                        f.Favicon = FaviconParser.Load(url);
                    using (WebClient wc = new WebClient()) {
                        f.Image = Convert.ToBase64String(wc.DownloadData(feed.ImageUrl));
                    }
                    
                }

            } catch (Exception) { }

            return f;
        }



        /// <summary>
        /// updates a feed and gets newer feed items
        /// </summary>
        public static int UpdateFeed(Feed feed) {
            int newItems = 0;
            try {
                IList<string> knownIDs = feed.FeedItem.Select(b => b.OriginalID).ToList();

                using (XmlReader reader = XmlReader.Create(feed.URL)) {
                    SyndicationFeed syndicationFeed = SyndicationFeed.Load(reader);
                    reader.Close();

                    foreach (SyndicationItem item in syndicationFeed.Items) {
                        if (!knownIDs.Contains(item.Id)) {
                            newItems++;
                            FeedItem ni = new FeedItem();
                            ni.OriginalID = item.Id;
                            // An item without a title or summary is added with that field empty.
                            ni.Title = item.Title?.Text;
                            ni.Summary = item.Summary?.Text;
                            // Stored in local time, so items of feeds in other zones show and sort
                            // right.
                            ni.PublishDate = item.PublishDate.LocalDateTime;

                            feed.FeedItem.Add(ni);
                        }
                    }
                }

            } catch (Exception e) { Console.WriteLine(e.Message); Console.WriteLine(e.StackTrace); }
            return newItems;
        }


        public async static Task<int> UpdateFeedAsync(Feed feed) {
            // LongRunning asks for a dedicated thread, since the fetch blocks on the network. That
            // thread fills a copy that no context tracks; the new items join the feed back on the
            // caller's thread.
            var fetched = new Feed { URL = feed.URL, FeedItem = feed.FeedItem.ToList() };
            var task = new Task<int>(() => UpdateFeed(fetched), TaskCreationOptions.LongRunning);
            task.Start();
            int newItems = await task;
            foreach (FeedItem ni in fetched.FeedItem.Except(feed.FeedItem)) {
                feed.FeedItem.Add(ni);
            }
            return newItems;
        }
    }
}
