/*
 * Checks the three outcomes of FaviconParser.Load in turn: the page's icon link, then /favicon.ico
 * at the site root, then null when neither exists. Found icons come back as Base64.
 */
using System;
using Xunit;

namespace GUI.Tests {
    public class FaviconParserTests {
        [Fact]
        public void FallsBackToIconLinkThenSiteRootThenNull() {
            using (var server = new TestServer()) {
                byte[] linked = { 1, 2, 3 };
                byte[] guessed = { 4, 5, 6 };
                // The relative href pics/i.png resolves against /site/page.html to
                // /site/pics/i.png.
                server.Add("/site/page.html", "<html><head><link rel=\"icon\" href=\"pics/i.png\"></head></html>");
                server.Files["/site/pics/i.png"] = linked;
                server.Add("/blog/", "<html><head><title>Blog</title></head></html>");
                server.Files["/favicon.ico"] = guessed;

                Assert.Equal(Convert.ToBase64String(linked), FaviconParser.Load(server.Url + "site/page.html"));
                Assert.Equal(Convert.ToBase64String(guessed), FaviconParser.Load(server.Url + "blog/"));

                server.Files.Remove("/favicon.ico");
                Assert.Null(FaviconParser.Load(server.Url + "blog/"));
            }
        }
    }
}
