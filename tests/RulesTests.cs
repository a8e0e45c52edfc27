/*
 * Tests the rules under the routes: which JSON the article reader admits, how the stream provider
 * treats redirects and 404s, section matching and article families, URL combining, linkifier
 * registration and processing, and how MapCmsRoute names a call. xUnit builds the class for each
 * test, so the constructor's Site.Start makes sure the listeners, tables and linkifier exist
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Routing;
using DRCMSRedesign.Contracts;
using EVVEVAN.WCMS.Web.Mvc.Extensions;
using EVVEVAN.WCMS.Web.Mvc.IO;
using EVVEVAN.WCMS.Web.Mvc.Linkifier;
using EVVEVAN.WCMS.Web.Mvc.Routing;
using Example;
using Example.Controllers;
using EVVEVAN.WCMS.Web.Mvc.SpecializedRoutes;
using Newtonsoft.Json;
using Xunit;

namespace EVVEVAN.WCMS.Web.Mvc.Tests
{
    public class RulesTests
    {
        public RulesTests()
        {
            Site.Start();
        }

        /// <summary>
        /// Feeds text as a UTF-8 stream to the article JSON reader.
        /// </summary>
        static ArticleWrapper Read(string text)
        {
            return new NewtonsoftJsonArticleStreamReader().GetArticle(new MemoryStream(Encoding.UTF8.GetBytes(text)));
        }

        [Fact]
        public void ArticleReaderAdmitsOnlyKnownTypesAndTellsHtmlPagesApart()
        {
            // A $type outside the known contract types is refused, whether it names a body element
            // or the list itself.
            Assert.Throws<JsonSerializationException>(() => Read("{ \"Body\": [ { \"$type\": \"System.IO.FileInfo, mscorlib\" } ] }"));
            Assert.Throws<JsonSerializationException>(() => Read("{ \"Body\": { \"$type\": \"System.Collections.Generic.List`1[[System.IO.FileInfo, mscorlib]], mscorlib\", \"$values\": [] } }"));
            // Text starting with <!DOCTYPE html> is reported as a page and carries the HTML; other
            // markup fails as malformed JSON.
            Assert.Equal("<!DOCTYPE html><p>page</p>", Assert.Throws<CmsResourceIsNotArticleWrapperException>(() => Read("<!DOCTYPE html><p>page</p>")).HtmlString);
            Assert.Throws<JsonReaderException>(() => Read("<p>page</p>"));
        }

        [Fact]
        public void StreamProviderFollowsPlainRedirectsHandsOnRedirectsWithAQueryAndNames404()
        {
            var provider = new HttpJsonStreamProvider();
            // A plain redirect is followed and the article at its target read.
            Assert.Equal("/news/a", Read(new StreamReader(provider.GetStream("http://localhost/news/moved?getdata=json")).ReadToEnd()).Path);
            // A redirect whose target has a query is not followed; the exception carries its
            // Location and status.
            var redirect = Assert.Throws<CmsResourceIsRedirectException>(() => provider.GetStream("http://localhost/news/moved-query?getdata=json&noagents=true"));
            Assert.Equal("/news/b?page=2 301", redirect.Location + " " + redirect.HttpStatusCode);
            // Here the Location is an absolute URL on another host, and it is handed on as given.
            Assert.Equal("http://example.test/news/b?page=2", Assert.Throws<CmsResourceIsRedirectException>(() => provider.GetStream("http://localhost:8089/elsewhere?getdata=json")).Location);
            Assert.Equal(File.ReadAllText(Site.Root + "stubs/content/about.html"), new StreamReader(provider.GetStream("http://localhost:8089/absolute")).ReadToEnd());
            // A redirect loop ends in a WebException once the redirect limit is hit.
            Assert.Equal("Too many redirects were attempted", Assert.Throws<WebException>(() => provider.GetStream("http://localhost:8089/loop?getdata=json")).Message);
            // A CMS 404 becomes CmsResourceNotFoundException.
            Assert.Throws<CmsResourceNotFoundException>(() => provider.GetStream("http://localhost/nothing?getdata=json"));
        }

        [Fact]
        public void SectionsAreTheLongestMatchWithWildcardsAndFamiliesCompareBySection()
        {
            // Section matching ignores case and takes the longest section: /News/A/b is in /news,
            // not the front section.
            Assert.Equal("/news", MetaSectionTable.FindSection(new Uri("http://localhost/News/A/b?x=1")));
            // This wildcard section stays in the shared table for the tests after it; here "*"
            // matched "tv".
            MetaSectionTable.MetaSections.Sections.Add(new List<string> { "*", "sport" });
            Assert.Equal("/tv/sport", MetaSectionTable.FindSection(new Uri("http://localhost/tv/sport/match")));
            Assert.Contains("sport", new HashSet<string>(new[] { "*" }, new WildCardEqualityComparer()));

            // Family URLs compare by section and the bool alone: host and page differ, yet /news/a
            // equals cms.test/news/b, hash included.
            var article = new CmsArticleFamilyUrl(new Uri("http://localhost/news/a"), false);
            Assert.Equal(article, new CmsArticleFamilyUrl(new Uri("http://cms.test/news/b"), false));
            Assert.Equal(article.GetHashCode(), new CmsArticleFamilyUrl(new Uri("http://cms.test/news/b"), false).GetHashCode());
            Assert.NotEqual(article, new CmsArticleFamilyUrl(new Uri("http://localhost/news/a"), true));
            Assert.NotEqual(article, new CmsArticleFamilyUrl(new Uri("http://localhost/about"), false));
        }

        [Fact]
        public void CombineRelativePathPutsTheBasePathBeforeTildeAndDropsTheDefaultPort()
        {
            // The base path /site goes before the ~ path, the double slash collapses, the trailing
            // slash drops and the query q=1 stays.
            Assert.Equal("http://h:8080/site/a/b?q=1", new Uri("http://h:8080/site?q=1").CombineRelativePath("~/a//b/").ToString());
            // A rooted path replaces the base path, and port 80 is dropped.
            Assert.Equal("http://h/x", new Uri("http://h:80/site").CombineRelativePath("/x").ToString());
        }

        /// <summary>
        /// Has no LinkifierKeyword attribute, so registering it fails.
        /// </summary>
        class NoKeyword : ILinkifier
        {
            public void Start(RequestContext requestContext) { }
            public string Process(RequestContext requestContext, string subject, string param) { return null; }
            public void Done(RequestContext requestContext) { }
        }

        [Fact]
        public void LinkifiersReplaceEachMarkupAndRefuseTypesWithoutOrWithTakenKeywords()
        {
            var article = new ArticleWrapper { Body = new List<object> { new ParagraphElement { Text = "[a](article:/x) and [b](unknown:/y), [c](article:/z)" } } };
            // Runs with a null request context; the unknown keyword leaves only the subject text
            // b, and each article markup becomes a link.
            LikifiersTable.ProcessArticleWrapper(null, article);
            Assert.Equal("<a href=\"/x\">a</a> and b, <a href=\"/z\">c</a>", ((ParagraphElement)article.Body[0]).Text);

            // A fresh collection, so the shared table's earlier registration doesn't clash.
            var collection = new LinkifierCollection();
            Assert.Throws<ArgumentException>(() => collection.RegisterLinkifier<NoKeyword>());
            collection.RegisterLinkifier<ArticleLinkifier>();
            Assert.Throws<ArgumentException>(() => collection.RegisterLinkifier<ArticleLinkifier>());
        }

        [Fact]
        public void LinkifiersRunOnTheRoutedArticleBeforeTheController()
        {
            var route = new PartialWrapperProxyRoute("{*path}", Site.Mappings, Site.Cms);
            var routeData = Site.Route(route, "/news/a");
            // Getting the handler runs the linkifiers on the bound article before any controller,
            // changing its second paragraph.
            routeData.RouteHandler.GetHttpHandler(new RequestContext(new Context(new Request("/news/a")), routeData));
            var article = (ArticleWrapper)routeData.Values["articleWrapper"];
            Assert.Equal("Read also <a href=\"/news/b\">the market story</a>.", ((ParagraphElement)article.Body[1]).Text);
        }

        [Fact]
        public void MapCmsRouteNamesTheControllerAndActionOfACall()
        {
            var mappings = new List<WebCmsMapping>();
            // ArticleController is named "article" and Show "show", plus the controller's
            // namespace; a lambda that is not a method call is refused.
            var defaults = mappings.MapCmsRoute<ArticleController>(a => true, (c, a) => c.Show(a)).RouteDefaults;
            Assert.Equal("article show Example.Controllers", defaults["controller"] + " " + defaults["action"] + " " + defaults["namespace"]);
            Assert.Throws<ArgumentException>(() => mappings.MapCmsRoute<ArticleController>(a => true, (c, a) => new ArticleController()));
        }
    }
}
