/*
 * Base for routes that turn an already-loaded article wrapper into route data. It picks the first
 * mapping whose predicate accepts the wrapper. ArticleWrapperMvcRouteHandler handles every match.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.Routing
{
    public abstract class WcmsRouteBase : Route
    {
        private readonly IEnumerable<WebCmsMapping> _wcmsRouteMappings;

        protected WcmsRouteBase(string url, IEnumerable<WebCmsMapping> wcmsRouteMappings) : base(url, new ArticleWrapperMvcRouteHandler())
        {
            _wcmsRouteMappings = wcmsRouteMappings;
        }


        protected RouteData GetRouteData(ArticleWrapper articleWrapper)
        {
            // Mappings are tried in order and the first match wins, so a broad predicate listed
            // earlier hides later ones. Returning null lets routing try the next route.
            var mapping = _wcmsRouteMappings.FirstOrDefault(a => a.ArticleWrapperPredicate.Invoke(articleWrapper));
            
            if (mapping != null)
            {
                var routeData = new RouteData(this, RouteHandler);
                routeData.DataTokens["articleWrapper"] = articleWrapper;
                routeData.Values.Clear();

                foreach (var item in mapping.RouteDefaults)
                {
                    routeData.Values.Add(item.Key, item.Value);
                }
                // Set after the defaults, so it overrides any default with the same key. The route
                // handler reads it from Values, not from DataTokens.
                routeData.Values["articleWrapper"] = articleWrapper;
                return routeData;
            }
            return null;
        }
    }
}
