/*
 * Drives each specialized route through Site.Route against the content the localhost listener
 * serves, and runs the chosen handlers through Site.Run to read status and body. A route that
 * returns null leaves the request to the next route in a table, while a NotFoundHandler answers it
 * itself. A test that swaps a resolver service puts the original back so later tests see it.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.Routing;
using DRCMSRedesign.Contracts;
using EVVEVAN.WCMS.Web.Mvc.HttpHandlers;
using EVVEVAN.WCMS.Web.Mvc.IO.Contract;
using EVVEVAN.WCMS.Web.Mvc.IO.Model;
using EVVEVAN.WCMS.Web.Mvc.SpecializedRoutes;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EVVEVAN.WCMS.Web.Mvc.Tests
{
    public class RouteTests
    {
        /// <summary>
        /// Formats "controller action path" from route values; the cast throws when routing bound
        /// no article.
        /// </summary>
        static string Mvc(RouteData routeData)
        {
            return routeData.Values["controller"] + " " + routeData.Values["action"] + " " + ((ArticleWrapper)routeData.Values["articleWrapper"]).Path;
        }

        [Fact]
        public void PartialWrapperProxyRouteMergesTheSectionAgentsAndRoutesToTheMappedController()
        {
            var route = new PartialWrapperProxyRoute("{*path}", Site.Mappings, Site.Cms);
            // Site's article mapping adds kind "news"; the body is fetched without agents and the
            // news section's agents and on-duty staff are merged in, two of each here.
            var routeData = Site.Route(route, "/news/a");
            var article = (ArticleWrapper)routeData.Values["articleWrapper"];
            Assert.Equal("article show /news/a", Mvc(routeData));
            Assert.Equal("news", routeData.Values["kind"]);
            Assert.Equal(2, article.Agents.Count);
            Assert.Equal(2, article.NewsroomOnDutyStaff.Count);
            Assert.Equal("article front /", Mvc(Site.Route(route, "/")));

            // getdata=json returns the merged article as JSON; cutting at the first brace strips
            // the "200 " that Run puts in front.
            var json = Site.Run(Site.Route(route, "/news/a?getdata=json"));
            var merged = JObject.Parse(json.Substring(json.IndexOf('{')));
            Assert.Equal("/news/a 2 2", merged["Path"] + " " + merged["Agents"].Count() + " " + merged["NewsroomOnDutyStaff"].Count());
        }

        [Fact]
        public void PartialWrapperProxyRouteAnswersExpiredMissingHtmlAndMovedPages()
        {
            var route = new PartialWrapperProxyRoute("{*path}", Site.Mappings, Site.Cms);
            // An expired page (/news/old) and a missing one (/nothing) both get a NotFoundHandler
            // rather than null.
            Assert.IsType<NotFoundHandler>(Site.Route(route, "/news/old").RouteHandler);
            Assert.IsType<NotFoundHandler>(Site.Route(route, "/nothing").RouteHandler);
            Assert.StartsWith("200 <!DOCTYPE html>", Site.Run(Site.Route(route, "/about")));
            // A redirect whose target carries a query is answered with a 301 and an empty body; a
            // plain redirect, /news/moved, is followed to /news/a.
            Assert.Equal("301 ", Site.Run(Site.Route(route, "/news/moved-query")));
            Assert.Equal("article show /news/a", Mvc(Site.Route(route, "/news/moved")));
        }

        [Fact]
        public void RawXmlRouteServesTheRawXmlUnlessExpiredOrMissing()
        {
            var route = new RawXmlRoute("{*path}", Site.Cms);
            // The raw XML takes its right column and inherited footer from the news section's
            // nodes.
            var xml = Site.Run(Site.Route(route, "/news/a?getdata=rawxml"));
            Assert.Contains("<XmlRight><Box>News right column</Box></XmlRight><XmlContentBottom><InheritedXmlContentBottom><Box>News footer</Box>", xml);
            Assert.IsType<XmlResultHandler>(Site.Route(route, "/news/b?getdata=rawxml").RouteHandler);
            Assert.IsType<NotFoundHandler>(Site.Route(route, "/news/old?getdata=xml").RouteHandler);
            Assert.IsType<NotFoundHandler>(Site.Route(route, "/nothing?getdata=rawxml").RouteHandler);
            // getdata=json is not this route's, so it returns null for later routes.
            Assert.Null(Site.Route(route, "/news/a?getdata=json"));
        }

        /// <summary>
        /// Raw XML service with fixed answers: the page brings its own XmlRight and bottom nodes
        /// and the section's nodes say "section", so the merge shows which side each came from.
        /// </summary>
        class SectionNodes : IPartialRawXmlService
        {
            public string GetRawXmlBody(Uri cmsResourceUri)
            {
                return "<Posting><PostingProperties><ExpiryDate>31. december 2099 23.59</ExpiryDate></PostingProperties><PostingContent><XmlRight>own</XmlRight>"
                    + "<XmlContentBottom><Own /><InheritedXmlContentBottom>own</InheritedXmlContentBottom></XmlContentBottom></PostingContent></Posting>";
            }

            public RawXmlCommonNodes GetRawXmlCommonNodes(CmsArticleFamilyUrl articleFamilyUrl)
            {
                return new RawXmlCommonNodes { XmlRight = "<XmlRight>section</XmlRight>", XmlContentBottom = "<XmlContentBottom><InheritedXmlContentBottom>section</InheritedXmlContentBottom></XmlContentBottom>" };
            }
        }

        [Fact]
        public void RawXmlRouteTakesXmlRightAndOnlyTheInheritedBottomFromTheSection()
        {
            // The route takes its service from the resolver when constructed, so the fake goes in
            // before new RawXmlRoute and the real service is restored right after, for later
            // tests.
            var real = (IPartialRawXmlService)Site.Resolver.GetService(typeof(IPartialRawXmlService));
            Site.Resolver.Add<IPartialRawXmlService>(new SectionNodes());
            var route = new RawXmlRoute("{*path}", Site.Cms);
            Site.Resolver.Add(real);
            // XmlRight is replaced by the section's, while the bottom keeps the page's own <Own />
            // and only swaps InheritedXmlContentBottom.
            Assert.Contains("<XmlRight>section</XmlRight><XmlContentBottom><Own /><InheritedXmlContentBottom>section</InheritedXmlContentBottom>", Site.Run(Site.Route(route, "/news/a?getdata=rawxml")));
        }

        [Fact]
        public void GetDataProxyRoutePassesTheCmsXmlThrough()
        {
            var route = new GetDataProxyRoute("{*path}", Site.Cms);
            // The CMS's XML file comes back unchanged with 200, and a CMS 404 passes through as
            // 404.
            Assert.Equal("200 " + File.ReadAllText(Site.Root + "stubs/content/news/a.xml"), Site.Run(Site.Route(route, "/news/a?getdata=xml")));
            Assert.StartsWith("404 ", Site.Run(Site.Route(route, "/nothing?getdata=rawxml")));
            // Without getdata the route returns null.
            Assert.Null(Site.Route(route, "/news/a"));
        }

        [Fact]
        public void WcmsProxyRouteRoutesArticlesPassesMissingPagesOnAndRedirectsWithTheQuery()
        {
            var route = new WcmsProxyRoute("{*path}", Site.Cms.ToString(), Site.Mappings);
            Assert.Equal("article show /news/a", Mvc(Site.Route(route, "/news/a")));
            // Unlike PartialWrapperProxyRoute, a missing page returns null so later routes can
            // answer it.
            Assert.Null(Site.Route(route, "/nothing"));
            Assert.Equal("301 ", Site.Run(Site.Route(route, "/news/moved-query")));
        }

        [Fact]
        public void WcmsHttpPostRouteRoutesAPostedArticleOnly()
        {
            var route = new WcmsHttpPostRoute("{*path}", Site.Mappings);
            var json = File.ReadAllText(Site.Root + "stubs/content/news/a.json");
            // The posted body is the article itself, read from the same JSON file the CMS serves
            // for /news/a.
            var routeData = Site.Route(route, "/any", "POST", json);
            Assert.Equal("article show /news/a", Mvc(routeData));
            Assert.Equal(true, routeData.Values["web-stats-do-not-embed"]);
            // The same body sent by GET does not match.
            Assert.Null(Site.Route(route, "/any", "GET", json));
        }

        [Fact]
        public void CompiledArticleWrapperSampleRouteRoutesAnEmbeddedSample()
        {
            // Samples are resources of the test assembly under the Samples namespace; for
            // /samples/b there is none and GetRouteData throws ArgumentException.
            var route = new CompiledArticleWrapperSampleRoute("samples/{id}", typeof(Site).Assembly, "Samples", Site.Mappings);
            Assert.Equal("article show /news/a", Mvc(Site.Route(route, "/samples/a")));
            Assert.Throws<ArgumentException>(() => Site.Route(route, "/samples/b"));
        }

        [Fact]
        public void PurgeRouteAnswersSeeOtherAndLogsThePurge()
        {
            var route = new PurgePartialWrapperProxyRoute("{*path}", Site.Cms);
            // A POST without X-Purge does not match; with X-Purge: true it answers 303 and logs
            // ARTICLE_PURGE with the CMS URL.
            Assert.Null(Site.Route(route, "/news/b", "POST"));
            Assert.Equal("303 ", Site.Run(Site.Route(route, "/news/b", "POST", "", "true")));
            Site.Logged("ARTICLE_PURGE", "http://localhost/news/b");
        }

        [Fact]
        public void BadRequestRouteAnswersPathsOutsideTheAllowedSet()
        {
            var route = new BadRequestRoute("{*path}");
            // "<" is outside the allowed set, while letters such as Æ, digits, "-", "_" and "."
            // pass on to later routes.
            Assert.Equal("400 ", Site.Run(Site.Route(route, "/news/<b")));
            Assert.Null(Site.Route(route, "/news/Æble-1_2.html"));
        }
    }
}
