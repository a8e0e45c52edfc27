/*
 * Checks that fetch timings and fatal errors reach the local logging endpoint, that a failed log
 * post returns false, and how cross-server URLs depend on the request method.
 */
using System;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using EVVEVAN.WCMS.Web.Mvc.Extensions;
using EVVEVAN.WCMS.Web.Mvc.Logging;
using EVVEVAN.WCMS.Web.Mvc.Logging.Model;
using EVVEVAN.WCMS.Web.Mvc.SpecializedRoutes;
using Xunit;

namespace EVVEVAN.WCMS.Web.Mvc.Tests
{
    public class LoggingAndUrlTests
    {
        [Fact]
        public void FetchTimingsAndFatalErrorsReachTheLoggingApi()
        {
            // Routing /news/b fetches the body with noagents=true and the section's agents
            // separately, and each fetch is logged as a timing event.
            Site.Route(new PartialWrapperProxyRoute("{*path}", Site.Mappings, Site.Cms), "/news/b");
            Site.Logged("/api/temporaleventlog {", "\"name\":\"ARTICLE_BODY\"", "\"description\":\"http://localhost/news/b?getdata=json&noagents=true\"");
            Site.Logged("/api/temporaleventlog {", "\"name\":\"ARTICLE_SECTION_AGENTS\"", "(article:localhost/news)");

            // The worker request's page and query give the requestUrl "/news/c?x=1" that the error
            // log carries.
            var context = new HttpContext(new SimpleWorkerRequest("/", "/", "news/c", "x=1", null));
            context.AddError(new InvalidOperationException("boom"));
            Assert.True(CommonErrorHandler.HandleError(context.Server, context.Request));
            Site.Logged("/api/errorlog {", "\"requestUrl\":\"/news/c?x=1\"", "\"severity\":\"Fatal\"", "\"message\":\"InvalidOperationException: boom\"");

            // An unreachable logging URL makes LogErrorEvent return false rather than throw.
            Assert.False(new ArticleColliderApiLogService("http://localhost:1/").LogErrorEvent(new ErrorLogEvent(), ErrorSeverity.Error));
        }

        static UrlHelper Url(string method)
        {
            var routes = new RouteCollection { new Route("{controller}/{action}", new MvcRouteHandler()) };
            // The request URL's host is site.test:8080, so the absolute links below keep port 8080
            // on cdn.test.
            return new UrlHelper(new RequestContext(new Context(new Request("/news/a?x=1", method)), new RouteData()), routes);
        }

        [Fact]
        public void ContentLinksAreAbsoluteOnPostOnlyActionLinksAlwaysOnTheCrossSiteHost()
        {
            // Read by UrlExtensions once, on first use.
            System.Configuration.ConfigurationManager.AppSettings["cross-site-host"] = "cdn.test";
            // A GET keeps the content link relative and a POST makes it absolute; the action link
            // is absolute either way.
            Assert.Equal("/about", Url("GET").CrossServerContent("~/about"));
            Assert.Equal("http://cdn.test:8080/about", Url("POST").CrossServerContent("~/about"));
            Assert.Equal("http://cdn.test:8080/article/front", Url("GET").CrossServerAction("front", "article"));
        }
    }
}
