/*
 * Fetches article JSON from the content system in two forms: the article body, with the noagents
 * flag set, and the shared agents and on-duty newsroom staff, without that flag. Both calls
 * replace the resource URI's query and fetch through ArticleWrapperService. Each call times its
 * fetch and records the duration through the injected log service.
 */
using System;
using System.Diagnostics;
using System.Web;
using EVVEVAN.WCMS.Web.Mvc.IO.Contract;
using EVVEVAN.WCMS.Web.Mvc.IO.Model;
using EVVEVAN.WCMS.Web.Mvc.Logging.Contract;
using EVVEVAN.WCMS.Web.Mvc.Logging.Model;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.IO
{
    public class PartialArticleWrapperService : IPartialArticleWrapperService
    {
        private readonly IArticleWrapperService _articleWrapperService;
        private readonly IArticleColliderLogService _articleColliderLogService;

        public PartialArticleWrapperService(IArticleColliderLogService articleColliderLogService)
        {
            _articleColliderLogService = articleColliderLogService;
            _articleWrapperService = new ArticleWrapperService();
        }

        public ArticleWrapper GetArticleWrapperBody(Uri cmsResourceUri)
        {
            // Parsing an empty string gives a collection whose ToString URL-encodes its entries,
            // here "getdata=json&noagents=true". This query replaces any query already on
            // cmsResourceUri.
            var outsideQueryParameters = HttpUtility.ParseQueryString("");
            outsideQueryParameters["getdata"] = "json";
            outsideQueryParameters["noagents"] = "true";
            // Port -1 makes the URL use the scheme's default port, so any explicit port on the
            // resource URI is dropped.
            var uriBuilder = new UriBuilder(cmsResourceUri) {Query = outsideQueryParameters.ToString(), Port = -1};

            var stopWatch = new Stopwatch();
            stopWatch.Start();
            var articleWrapper = _articleWrapperService.GetArticleWrapper(uriBuilder.ToString());
            stopWatch.Stop();
            // Debug.WriteLine is compiled in only when DEBUG is defined; the log event below is
            // written in every build.
            Debug.WriteLine("Loaded " + uriBuilder + " in " + stopWatch.ElapsedMilliseconds);

            // If the fetch throws, the exception leaves before this point and no timing event is
            // logged. Duration is whole milliseconds cast to int.
            _articleColliderLogService.LogTemporalEvent(new TemporalEvent
            {
                Name = "ARTICLE_BODY",
                Description = uriBuilder.ToString(),
                Duration = (int)stopWatch.ElapsedMilliseconds
            });

            return articleWrapper;
        }

        public ArticleWrapperCommonMembers GetCommonMembers(CmsArticleFamilyUrl articleFamilyUrl)
        {
            var outsideQueryParameters = HttpUtility.ParseQueryString("");
            outsideQueryParameters["getdata"] = "json";
            // Unlike GetArticleWrapperBody, the query sets only getdata=json; noagents is not
            // sent.
            var uriBuilder = new UriBuilder(articleFamilyUrl.CmsResourceUri) {Query = outsideQueryParameters.ToString(), Port = -1};

            var stopWatch = new Stopwatch();
            stopWatch.Start();
            var articleWrapper = _articleWrapperService.GetArticleWrapper(uriBuilder.ToString());   
            stopWatch.Stop();
            Debug.WriteLine("Loaded " + uriBuilder + " in " + stopWatch.ElapsedMilliseconds);

            _articleColliderLogService.LogTemporalEvent(new TemporalEvent
            {
                Name = "ARTICLE_SECTION_AGENTS",
                Description = uriBuilder + " (" + articleFamilyUrl + ")",
                Duration = (int)stopWatch.ElapsedMilliseconds
            });
            
            
            // Only Agents and NewsroomOnDutyStaff are kept from the fetched wrapper.
            return new ArticleWrapperCommonMembers { MetaAgents = articleWrapper.Agents, NewsroomOnDutyStaff = articleWrapper.NewsroomOnDutyStaff };
        }
    }
}
