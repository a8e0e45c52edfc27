/*
 * Route handler that hands the article wrapper, placed in the route values by WcmsRouteBase, to
 * ArticleWrapperProcessor before the standard MVC handler is created.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.Routing
{
    public class ArticleWrapperMvcRouteHandler : MvcRouteHandler
    {
        protected override IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            // as yields null when the value is missing or of another type, and that null is passed
            // on.
            var articleWrapper = requestContext.RouteData.Values["articleWrapper"] as ArticleWrapper;
            
            ArticleWrapperProcessor.PostprocessArticleWrapper(requestContext, articleWrapper);

            return base.GetHttpHandler(requestContext);
        }
    }
}
