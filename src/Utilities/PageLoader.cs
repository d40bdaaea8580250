/*
 * Downloads a web page and turns it into a body fragment whose relative image and link addresses
 * point back to the page's site. LoadFromUrl performs the request, records the HTTP status and
 * takes the title from the first title tag. It then hands the content, with the final address
 * after redirects, to ConvertHtml. ConvertHtml cuts the content down to the inner body and
 * rewrites src and href attributes with a series of regular expressions, first relative paths and
 * then root-relative ones.
 */
using log4net;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace Lormezo.Core.Utilities
{
    public class PageLoader
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(PageLoader));

        /// <summary>
        /// Returns the HTTP status code, or 0 when no response arrived. content stays null on any
        /// failure, and title stays the requested url when no title tag matches.
        /// </summary>
        public static int LoadFromUrl(string url, out string content, out string title)
        {
            content = null;
            title = url;
            int status = 0;

            Stream istream = null;
            StreamReader ireader = null;

            try
            {
                HttpWebRequest irequest = (HttpWebRequest)WebRequest.Create(url);
                irequest.UserAgent = "lormeZo/1.0 (compatible; MSIE 6.0; Windows XP; lormeZo)";
                irequest.Accept = "gzip, deflate";
                irequest.Referer = "http://www.wordbase.example";
                WebResponse iresponse = (WebResponse)irequest.GetResponse();
                status = (int)((HttpWebResponse)iresponse).StatusCode;
                istream = iresponse.GetResponseStream();
                ireader = new StreamReader(istream);
                // The response address replaces the requested one, so links are resolved against
                // the page actually served after redirects.
                url = iresponse.ResponseUri.ToString();
                content = ireader.ReadToEnd();
            }
            catch (System.Exception e)
            {
                // Error responses such as 404 arrive as a WebException; their status is still
                // returned, but content stays null.
                if (e is WebException we && we.Response is HttpWebResponse errorResponse)
                    status = (int)errorResponse.StatusCode;
                log.Error("Exception in LoadFromUrl", e);
            }
            finally
            {
                if (istream != null)
                    ireader.Close();
                if (istream != null)
                    istream.Close();
            }

            if (content != null)
            {
                // The non-greedy group takes the first title, and its text is neither trimmed nor
                // HTML-decoded.
                Regex exp = new Regex(@"<title>(?<title>(.*?))</title>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                Match m = exp.Match(content);
                if (m.Success)
                {
                    title = m.Result("${title}");
                }
                content = ConvertHtml(url, content);
            }
            return status;
        }

        /// <summary>
        /// Works on url as a string. Query and fragment are dropped first, and a trailing slash is
        /// added when the last segment has no extension of 2 to 4 characters. For example, a path
        /// ending in /docs becomes /docs/, and that segment is treated as a folder.
        /// </summary>
        public static string ConvertHtml(string url, string content)
        {
            string protocol = null;
            string domain = null;
            string path = null;
            string filename = null;
            string ext = null;
            string fulldomain = null;

            System.Uri uri = new System.Uri(url);
            url = uri.GetLeftPart(System.UriPartial.Path);

            bool hasFileExtension = false;
            Regex request = new Regex(@"[/]+(.*)\.\w{2,4}$", RegexOptions.Compiled);
            Match requestMatch = request.Match(url);
            hasFileExtension = requestMatch.Success;
            if (!hasFileExtension && !url.EndsWith("/"))
                url += "/";

            // Splits the url into fulldomain (scheme, host and optional port), path (up to and
            // including the last slash) and a trailing file name with its extension. For a page at
            // /a/b/page.html, path is /a/b/ and Filename is page.html. The group names must match
            // the ${...} references below.
            request = new Regex(@"(?<fulldomain>(?:(?<protocol>http(?:s?)|ftp)(?:\:\/\/))(?<domain>[^/\:]+)?(?<port>\:\d+)?)(?<path>(?:\/.*)*\/)?(?<Filename>.*?\.(?<ext>\w{2,4}))?", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            requestMatch = request.Match(url);
            if (requestMatch.Success)
            {
                protocol = requestMatch.Result("${protocol}");
                domain = requestMatch.Result("${domain}");
                fulldomain = requestMatch.Result("${fulldomain}");
                path = requestMatch.Result("${path}");
                filename = requestMatch.Result("${Filename}");
                ext = requestMatch.Result("${ext}");
            }

            // Singleline lets . span line breaks, and the greedy group runs to the last </body>.
            // Without a body tag, the whole content is kept.
            request = new Regex(@"<body([^>]*)>(?<body>(.*))</body>", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            requestMatch = request.Match(content);
            if (requestMatch.Success)
            {
                content = requestMatch.Result("${body}");
            }

            // Matches relative src values, meaning those that start with neither a scheme such as
            // http: nor a slash. The conditional on the q group handles both quoted and unquoted
            // values. Each value gets fulldomain and path in front, so src=img/x.png on a page
            // under /a/ becomes src="<fulldomain>/a/img/x.png", always in double quotes.
            request = new Regex("src\\s*=\\s*(?<q>\"|')?(?![a-z][a-z0-9+.\\-]*:)(?!/)(?<imgSrc>(?(q)[^\"'>]+|[^\"'>\\s]+))(?(q)[\"']|(?=[\\s>]))", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            requestMatch = request.Match(content);
            // The Match check only skips Replace when nothing matches; Replace rewrites every
            // occurrence.
            if (requestMatch.Success)
            {
                string replace = "src=\"" + fulldomain + path + "${imgSrc}\"";
                content = request.Replace(content, replace);
            }

            // Second pass for root-relative src values, which have one leading slash but not //,
            // and which get only fulldomain in front. Values rewritten by the first pass now start
            // with http, so (?!http) skips them; this is why the order of the passes matters.
            request = new Regex("src\\s*=\\s*(?<q>\"|')?(?!http)(?<imgSrc>[/](?!/)(?(q)[^\"'>]+|[^\"'>\\s]+))(?(q)[\"']|(?=[\\s>]))", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            requestMatch = request.Match(content);
            if (requestMatch.Success)
            {
                content = request.Replace(content, "src=\"" + fulldomain + "${imgSrc}\"");
            }

            // Same as the relative src pass, but for href, and it also leaves fragment-only links
            // such as #top untouched.
            request = new Regex("href\\s*=\\s*(?<q>\"|')?(?![a-z][a-z0-9+.\\-]*:|#)(?!/)(?<href>(?(q)[^\"'>]+|[^\"'>\\s]+))(?(q)[\"']|(?=[\\s>]))", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            requestMatch = request.Match(content);
            if (requestMatch.Success)
            {
                string replace = "href=\"" + fulldomain + path + "${href}\"";
                content = request.Replace(content, replace);
            }

            // Root-relative href pass; it runs after the relative pass for the same reason as the
            // src passes.
            request = new Regex("href\\s*=\\s*(?<q>\"|')?(?!http)(?<href>[/](?!/)(?(q)[^\"'>]+|[^\"'>\\s]+))(?(q)[\"']|(?=[\\s>]))", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            requestMatch = request.Match(content);
            if (requestMatch.Success)
            {
                content = request.Replace(content, "href=\"" + fulldomain + "${href}\"");
            }

            return content;
        }
    }
}
