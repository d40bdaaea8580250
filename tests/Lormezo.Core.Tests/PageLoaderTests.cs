/*
 * Tests for PageLoader. LoadFromUrl returns the HTTP status and hands back the body's inner HTML
 * and the page title. ConvertHtml resolves relative links against a base URL. An HttpListener on a
 * free loopback port serves the pages.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Lormezo.Core.Utilities;
using Xunit;

namespace Lormezo.Core.Tests
{
    public class PageLoaderTests
    {
        /// <summary>
        /// Mixes quoted, single-quoted and unquoted attributes with folder-relative, root-relative,
        /// absolute and protocol-relative links, so every link form is exercised.
        /// </summary>
        private const string Page = "<html><head><title>Owls</title></head><body class=\"main\"><img src=\"img/owl.png\"><a href='/about.html'>About</a>"
            + "<a href=\"notes/a.html\">Notes</a><img src=\"/logo.png\"><a href=\"http://other.example/x\">X</a><img src=pic.png><a href=/top.html>Top</a><img src=owl.png alt=Owl>"
            + "<img src=\"//cdn.example/c.png\"><a href=\"//cdn.example/d.html\">D</a></body></html>";

        /// <summary>
        /// Port 0 makes the system choose an unused port, which is released again for the test
        /// server.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async Task PageIsLoadedWithItsTitleAndItsBodyWithAbsoluteLinks()
        {
            string site = "http://127.0.0.1:" + FreePort();
            using (HttpListener server = new HttpListener())
            {
                server.Prefixes.Add(site + "/");
                server.Start();
                // Answers exactly two requests, with 200 and then 404, both carrying the same
                // page. Awaiting serve afterwards surfaces any server error.
                Task serve = Task.Run(async () =>
                {
                    foreach (int status in new[] { 200, 404 })
                    {
                        HttpListenerContext context = await server.GetContextAsync();
                        byte[] body = Encoding.UTF8.GetBytes(Page);
                        context.Response.StatusCode = status;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });

                Assert.Equal(200, PageLoader.LoadFromUrl(site + "/wiki/page.html", out string content, out string title));
                Assert.Equal(404, PageLoader.LoadFromUrl(site + "/wiki/gone.html", out string missing, out _));
                await serve;

                // A non-success status leaves content null even though a body was sent.
                // Folder-relative links resolve under the page's folder and root-relative ones
                // under the site, and the rewritten values gain double quotes. Absolute and
                // protocol-relative links stay as they are.
                Assert.Null(missing);
                Assert.Equal("Owls", title);
                Assert.Equal("<img src=\"" + site + "/wiki/img/owl.png\"><a href=\"" + site + "/about.html\">About</a><a href=\"" + site + "/wiki/notes/a.html\">Notes</a>"
                    + "<img src=\"" + site + "/logo.png\"><a href=\"http://other.example/x\">X</a><img src=\"" + site + "/wiki/pic.png\"><a href=\"" + site + "/top.html\">Top</a><img src=\"" + site + "/wiki/owl.png\" alt=Owl>"
                    + "<img src=\"//cdn.example/c.png\"><a href=\"//cdn.example/d.html\">D</a>", content);
            }
        }

        /// <summary>
        /// With nothing listening, the result is 0 with no content, and the URL itself serves as
        /// the title.
        /// </summary>
        [Fact]
        public void UrlThatNobodyServesGivesNoContentAndTheUrlAsTitle()
        {
            string url = "http://127.0.0.1:" + FreePort() + "/page.html";

            Assert.Equal(0, PageLoader.LoadFromUrl(url, out string content, out string title));
            Assert.Null(content);
            Assert.Equal(url, title);
        }

        /// <summary>
        /// Only the body's inner HTML is kept. A base ending in docs resolves under docs/, and so
        /// does one ending in docs/index.php with a query and fragment. Mail, fragment-only and
        /// data links are left untouched.
        /// </summary>
        [Fact]
        public void HtmlIsMadeAbsoluteBelowTheFolderOfItsUrl()
        {
            Assert.Equal("<a href=\"https://site.example/docs/a.html\">A</a><img src=\"https://site.example/i.png\">",
                PageLoader.ConvertHtml("https://site.example/docs", "<body><a href=\"a.html\">A</a><img src=\"/i.png\"></body>"));
            Assert.Equal("<a href=\"https://site.example/docs/a.html\">A</a><a href=\"mailto:ann@site.example\">Ann</a><a href=\"#owls\">Owls</a><img src=\"data:image/gif;base64,R0lG\">",
                PageLoader.ConvertHtml("https://site.example/docs/index.php?title=Owl#top", "<body><a href=\"a.html\">A</a><a href=\"mailto:ann@site.example\">Ann</a><a href=\"#owls\">Owls</a><img src=\"data:image/gif;base64,R0lG\"></body>"));
        }
    }
}
