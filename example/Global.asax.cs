/*
 * Wires the site at application start. It reads the app settings, registers services with the
 * dependency resolver, declares the sections and the mappings from article predicates to
 * controller actions, turns on linkifiers and builds the route table. Routes are tried in the
 * order added, so the bad-request and purge routes see a request before the content routes, and
 * the catch-all CMS route comes last.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using EVVEVAN.Sleipner.EnyimMemcachedProvider;
using EVVEVAN.WCMS.Web.Mvc;
using EVVEVAN.WCMS.Web.Mvc.IO;
using EVVEVAN.WCMS.Web.Mvc.IO.Contract;
using EVVEVAN.WCMS.Web.Mvc.Linkifier;
using EVVEVAN.WCMS.Web.Mvc.Logging;
using EVVEVAN.WCMS.Web.Mvc.Logging.Contract;
using EVVEVAN.WCMS.Web.Mvc.Routing;
using EVVEVAN.WCMS.Web.Mvc.SpecializedRoutes;
using Example.Controllers;

namespace Example
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            var settings = ConfigurationManager.AppSettings;
            // new Uri throws here when cms-root-url is missing or relative, so start-up stops.
            var cmsSiteRoot = new Uri(settings["cms-root-url"]);

            RegisterServices(settings["logging-api-url"], settings["memcached-server"]);

            // The front page section, and the news section.
            MetaSectionTable.MetaSections.Sections.Add(new List<string>());
            MetaSectionTable.MetaSections.Sections.Add(new List<string> { "news" });

            var mappings = new List<WebCmsMapping>();
            // The lambda must be a call on the controller; MapCmsRoute takes the controller and
            // action names from it, here article and front.
            mappings.MapCmsRoute<ArticleController>(a => a.IsFrontPage(), (c, a) => c.Front(a));
            mappings.MapCmsRoute<ArticleController>(a => a.IsArticle(), (c, a) => c.Show(a), new { kind = "news article" });
            mappings.MapCmsRoute(a => a.IsMediaArticle(), new { controller = "article", action = "show", kind = "media article" });
            mappings.MapCmsRoute(a => a.IsSlideShowArticle(), new RouteValueDictionary { { "controller", "article" }, { "action", "show" }, { "kind", "slide show" } });
            mappings.MapCmsRoute<ArticleController>(a => a.PathMatches("^/news/"), (c, a) => c.Show(a), new { kind = "news section page" });

            // A posted body is the article that WcmsHttpPostRoute reads, and no action binds from it.
            ValueProviderFactories.Factories.Remove(ValueProviderFactories.Factories.OfType<JsonValueProviderFactory>().Single());

            LikifiersTable.RegisterLinkifierHandling();
            LikifiersTable.Linkifiers.RegisterLinkifier<ArticleLinkifier>();

            // Only the exact string "true" selects the proxy routes; "True" or a missing setting
            // selects RawXmlRoute and PartialWrapperProxyRoute.
            var proxyRoutes = settings["proxy-routes"] == "true";
            var routes = RouteTable.Routes;
            // Only makes the link of Url.CrossServerAction("front", "article"); no request matches it.
            routes.MapRoute("front-page", "", new { controller = "article", action = "front" }, new { outgoing = new OutgoingOnlyConstraint() });
            // Answers 400 for a path outside the allowed characters, such as "/news/<b", and
            // otherwise returns no match so later routes run.
            routes.Add(new BadRequestRoute("{*path}"));
            // Matches only a POST carrying X-Purge: true, answering 303; other requests fall
            // through.
            routes.Add(new PurgePartialWrapperProxyRoute("{*path}", cmsSiteRoot));
            // GetDataProxyRoute passes the CMS's XML answer through, while RawXmlRoute merges in
            // the section's XML nodes; requests they don't take fall through.
            routes.Add(proxyRoutes ? (RouteBase)new GetDataProxyRoute("{*path}", cmsSiteRoot) : new RawXmlRoute("{*path}", cmsSiteRoot));
            routes.Add(new CompiledArticleWrapperSampleRoute("samples/{id}", typeof(MvcApplication).Assembly, "Example.samples", mappings));
            // Routes a POST whose body is article JSON and marks it web-stats-do-not-embed; a GET
            // does not match.
            routes.Add(new WcmsHttpPostRoute("{*path}", mappings));
            // Catch-all for CMS pages: PartialWrapperProxyRoute answers a missing page with a
            // NotFoundHandler, while WcmsProxyRoute returns no match for it.
            routes.Add(proxyRoutes ? (RouteBase)new WcmsProxyRoute("{*path}", cmsSiteRoot.ToString(), mappings) : new PartialWrapperProxyRoute("{*path}", mappings, cmsSiteRoot));
        }

        /// <summary>
        /// Sets the resolver that hands the routes their services, and gives it back.
        /// </summary>
        public static SiteDependencyResolver RegisterServices(string loggingApiUrl, string memcachedServer)
        {
            // One log service is shared by both partial services and also registered itself, so
            // their events go to the same logging API URL.
            var logService = new ArticleColliderApiLogService(loggingApiUrl);
            var resolver = new SiteDependencyResolver();
            resolver.Add<IArticleColliderLogService>(logService);
            resolver.Add<IPartialArticleWrapperService>(new PartialArticleWrapperService(logService));
            resolver.Add<IPartialRawXmlService>(new PartialRawXmlService(logService));
            resolver.Add(new EnyimMemcachedProvider<IPartialArticleWrapperService>(memcachedServer));
            resolver.Add(new EnyimMemcachedProvider<IPartialRawXmlService>(memcachedServer));
            DependencyResolver.SetResolver(resolver);
            return resolver;
        }

        protected void Application_Error()
        {
            // Logs the request's error to the logging API as Fatal, with the request URL and
            // "ExceptionType: message".
            CommonErrorHandler.HandleError(Server, Request);
        }
    }
}
