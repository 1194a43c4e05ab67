/*
 * Fetches a website's favicon as a base64 string by trying three sources in turn: a link with rel
 * "shortcut icon" in the page, a link with rel "icon", and a guessed /favicon.ico at the site
 * root. Each step catches every exception and yields null, so Load returns the first non-empty
 * result, or null when all three fail. The two page-parsing steps each download and parse the page
 * separately.
 */
using System;
using System.Linq;
using System.Net;
using HtmlAgilityPack;

namespace GUI {
    /// <summary>
    /// loads the favicon of a website as a base64 string
    /// </summary>
    class FaviconParser {
        /// <summary>
        /// Example: a page with only &lt;link rel="icon" href="/i.png"&gt; gives null from the
        /// first step, so the second step downloads /i.png.
        /// </summary>
        public static string Load(string url) {
            string result = null;

            if (string.IsNullOrEmpty(url)) {
                return null;
            }

            result = RelShortcutIcon(url);
            if (string.IsNullOrEmpty(result))
                result = RelIcon(url);
            if (string.IsNullOrEmpty(result))
                result = UrlGuess(url);
            return result;
        }
        /// <summary>
        /// This method uses HtmlAgilityPack to parse the favicon url from a webpage and download it with a webclient.
        /// </summary>
        private static string RelShortcutIcon(string url) {
            string base64icon = null;
            try {
                HtmlWeb client = new HtmlWeb();
                HtmlDocument doc = client.Load(url);
            
                // Absolute, protocol-relative, root-relative and relative hrefs are resolved against
                // the page's url.
                string href = doc.DocumentNode.Descendants()
                    .Where(el => el.Name == "link" 
                                    && el.Attributes["rel"] != null 
                                        && el.Attributes["rel"].Value == "shortcut icon" 
                                            && el.Attributes["href"] != null)
                    .Select(el => new Uri(new Uri(url), el.Attributes["href"].Value).AbsoluteUri)
                    .FirstOrDefault();

                // When no matching link exists, href is null and DownloadData throws, which the
                // catch turns into a null result.
                using (WebClient wc = new WebClient()) {
                    base64icon = Convert.ToBase64String(wc.DownloadData(href));
                }
            } catch (Exception) { }

            return base64icon;
        }
        private static string RelIcon(string url) {
            string base64icon = null;
            try {
                HtmlWeb client = new HtmlWeb();
                HtmlDocument doc = client.Load(url);

                // Only a rel value exactly equal to "icon" matches, so "Icon" or "icon shortcut"
                // fall through to the url guess.
                string href = doc.DocumentNode.Descendants()
                    .Where(el => el.Name == "link"
                                    && el.Attributes["rel"] != null
                                        && el.Attributes["rel"].Value == "icon"
                                            && el.Attributes["href"] != null)
                    .Select(el => new Uri(new Uri(url), el.Attributes["href"].Value).AbsoluteUri)
                    .FirstOrDefault();


                using (WebClient wc = new WebClient()) {
                    base64icon = Convert.ToBase64String(wc.DownloadData(href));
                }
            } catch (Exception) { }

            return base64icon;
        }
        private static string UrlGuess(string url) {
            string base64icon = null;
            try {
                using (WebClient wc = new WebClient()) {
                    // Guesses /favicon.ico at the root of the url's site.
                    base64icon = Convert.ToBase64String(wc.DownloadData(new Uri(new Uri(url), "/favicon.ico")));
                }
            } catch (Exception) { }

            return base64icon;
        }
    }
}
