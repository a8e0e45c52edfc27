/*
 * Sets up, once per test run, what the tests share: HTTP listeners on ports 80 and 8089 that serve
 * content folders and append logging posts to one temp file, a resolver of services, sections,
 * mappings and the article linkifier. Tests reach it through Route and Run with test request and
 * context types, and Logged polls the log file. Tests run one at a time, since they share this
 * static state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using EVVEVAN.WCMS.Web.Mvc.Linkifier;
using EVVEVAN.WCMS.Web.Mvc.Routing;
using Example;
using Example.Controllers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EVVEVAN.WCMS.Web.Mvc.Tests
{
    /// <summary>
    /// Joins the library as a site does: the CMS and logging API stand-in on port 80 (and one on
    /// 8089 with the tests' own content), the services in the resolver, sections, mappings and a
    /// linkifier.
    /// </summary>
    public static class Site
    {
        /// <summary>
        /// The port-80 listener, which the resolver below also uses as the logging API URL.
        /// </summary>
        public static readonly Uri Cms = new Uri("http://localhost/");
        /// <summary>
        /// Four directories above the test binaries' folder, from which the stubs and tests folders
        /// are read.
        /// </summary>
        public static readonly string Root = AppDomain.CurrentDomain.BaseDirectory + "/../../../../";
        public static readonly string LogFile = Path.GetTempFileName();
        public static readonly List<WebCmsMapping> Mappings = new List<WebCmsMapping>();
        public static readonly SiteDependencyResolver Resolver = MvcApplication.RegisterServices(Cms.ToString(), "127.0.0.1:11211");

        /// <summary>
        /// Runs once, which matters because registering the same linkifier keyword twice throws;
        /// sections and mappings follow Application_Start, but articles get kind "news".
        /// </summary>
        static Site()
        {
            CmsStandIn.Program.Start(Root + "stubs/content", LogFile, "http://localhost:80/");
            CmsStandIn.Program.Start(Root + "tests/content", LogFile, "http://localhost:8089/");

            MetaSectionTable.MetaSections.Sections.Add(new List<string>());
            MetaSectionTable.MetaSections.Sections.Add(new List<string> { "news" });
            Mappings.MapCmsRoute<ArticleController>(a => a.IsFrontPage(), (c, a) => c.Front(a));
            Mappings.MapCmsRoute<ArticleController>(a => a.IsArticle(), (c, a) => c.Show(a), new { kind = "news" });
            LikifiersTable.RegisterLinkifierHandling();
            LikifiersTable.Linkifiers.RegisterLinkifier<ArticleLinkifier>();
        }

        /// <summary>
        /// Makes sure that the static constructor has run.
        /// </summary>
        public static void Start()
        {
        }

        public static RouteData Route(RouteBase route, string url, string method = "GET", string body = "", string purge = null)
        {
            // purge is null unless a test sends the X-Purge header.
            var request = new Request(url, method, body);
            request.Headers["X-Purge"] = purge;
            return route.GetRouteData(new Context(request));
        }

        /// <summary>
        /// Runs the route's handler on a real HttpContext and gives its status and body.
        /// </summary>
        public static string Run(RouteData routeData, string url = "page")
        {
            var writer = new StringWriter();
            // The worker request writes the response into writer.
            var context = new HttpContext(new SimpleWorkerRequest("/", "/", url, "", writer));
            ((IHttpHandler)routeData.RouteHandler).ProcessRequest(context);
            // Flushing moves the buffered body into writer before it is read.
            context.Response.Flush();
            // An empty body gives just the status and a space, e.g. "301 ".
            return context.Response.StatusCode + " " + writer;
        }

        /// <summary>
        /// Waits for a line of the logging API's log that holds all of the given texts.
        /// </summary>
        public static string Logged(params string[] texts)
        {
            // Polls up to 100 times, 100 ms apart, rereading the whole file each time; the first
            // line holding every text is returned.
            for (var i = 0; i < 100; i++, Thread.Sleep(100))
            {
                foreach (var line in File.ReadAllLines(LogFile))
                {
                    if (Array.TrueForAll(texts, line.Contains)) return line;
                }
            }
            throw new Exception("Not logged: " + string.Join(", ", texts));
        }
    }

    /// <summary>
    /// Test request built from one URL, overriding what routing and the URL helpers read.
    /// </summary>
    public class Request : HttpRequestBase
    {
        readonly string _url, _path, _method;
        readonly NameValueCollection _query;
        readonly Stream _body;

        public Request(string url, string method = "GET", string body = "")
        {
            _url = url;
            // The path is the text before the first "?", the query the text after it.
            var parts = url.Split('?');
            _path = parts[0];
            _query = HttpUtility.ParseQueryString(parts.Length > 1 ? parts[1] : "");
            _method = method;
            _body = new MemoryStream(Encoding.UTF8.GetBytes(body));
        }

        /// <summary>
        /// Routes match against this app-relative form, e.g. "~/news/a".
        /// </summary>
        public override string AppRelativeCurrentExecutionFilePath { get { return "~" + _path; } }
        public override string PathInfo { get { return ""; } }
        public override string Path { get { return _path; } }
        public override string ApplicationPath { get { return "/"; } }
        /// <summary>
        /// Fixed host and port, which the cross-server links in the tests carry.
        /// </summary>
        public override Uri Url { get { return new Uri("http://site.test:8080" + _url); } }
        public override NameValueCollection QueryString { get { return _query; } }
        /// <summary>
        /// One writable collection per request; Site.Route sets X-Purge here.
        /// </summary>
        public override NameValueCollection Headers { get; } = new NameValueCollection();
        public override NameValueCollection ServerVariables { get; } = new NameValueCollection();
        public override string HttpMethod { get { return _method; } }
        public override Stream InputStream { get { return _body; } }
    }

    /// <summary>
    /// Test context overriding Request, Response, Items and session behaviour.
    /// </summary>
    public class Context : HttpContextBase
    {
        readonly HttpRequestBase _request;
        public Context(HttpRequestBase request) { _request = request; }
        public override HttpRequestBase Request { get { return _request; } }
        /// <summary>
        /// A new Response on each call; its ApplyAppPathModifier returns paths unchanged for
        /// UrlHelper.
        /// </summary>
        public override HttpResponseBase Response { get { return new Response(); } }
        public override IDictionary Items { get; } = new Hashtable();
        public override void SetSessionStateBehavior(System.Web.SessionState.SessionStateBehavior sessionStateBehavior) { }
    }

    public class Response : HttpResponseBase
    {
        public override string ApplyAppPathModifier(string virtualPath) { return virtualPath; }
    }
}
