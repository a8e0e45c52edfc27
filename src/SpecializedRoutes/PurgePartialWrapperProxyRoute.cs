/*
 * Handles cache purges. A POST with header X-Purge set to true on a matching URL evicts the cached
 * article body for that resource URI. Where a raw XML cache is resolved, it evicts the cached raw
 * XML body too. It then logs an ARTICLE_PURGE event and redirects with 303 to the same path. Any
 * other request falls through with null.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using EVVEVAN.WCMS.Web.Mvc.Extensions;
using EVVEVAN.WCMS.Web.Mvc.HttpHandlers;
using EVVEVAN.WCMS.Web.Mvc.IO.Contract;
using EVVEVAN.WCMS.Web.Mvc.Logging.Contract;
using EVVEVAN.WCMS.Web.Mvc.Logging.Model;
using EVVEVAN.Sleipner.EnyimMemcachedProvider;

namespace EVVEVAN.WCMS.Web.Mvc.SpecializedRoutes
{
  /// <summary>
  /// A dedicated purge route
  /// </summary>
  public class PurgePartialWrapperProxyRoute : Route
  {
    private readonly Uri _cmsSiteRoot;
    private readonly EnyimMemcachedProvider<IPartialArticleWrapperService> _partialArticleWrapperServiceCache;
    private readonly EnyimMemcachedProvider<IPartialRawXmlService> _partialRawXmlServiceCache;
    private readonly IArticleColliderLogService _articleColliderLogService;

    public PurgePartialWrapperProxyRoute(string url, Uri cmsSiteRoot)
      : base(url, new MvcRouteHandler())
    {
      _cmsSiteRoot = cmsSiteRoot;
      // Resolved at construction; the raw XML cache may come back null, which GetRouteData checks,
      // while the article cache and log service are used without a check.
      _partialArticleWrapperServiceCache = DependencyResolver.Current.GetService<EnyimMemcachedProvider<IPartialArticleWrapperService>>();
      _partialRawXmlServiceCache = DependencyResolver.Current.GetService<EnyimMemcachedProvider<IPartialRawXmlService>>();
      _articleColliderLogService = DependencyResolver.Current.GetService<IArticleColliderLogService>();
    }

    public override RouteData GetRouteData(HttpContextBase httpContext)
    {
      var baseRouteData = base.GetRouteData(httpContext);

      if (baseRouteData == null)
      {
        return null;
      }

      // The method is compared after upper-casing, but the header value must be exactly the
      // lower-case string true.
      if (httpContext.Request.HttpMethod.ToUpper() == "POST" && httpContext.Request.Headers["X-Purge"] == "true")
      {
        var cmsResourceUri = httpContext.Request.GetCmsResourceUri(_cmsSiteRoot);
        
        // The URI is built the same way as in PartialWrapperProxyRoute and RawXmlRoute, which pass
        // it to these same service methods.
        _partialArticleWrapperServiceCache.Purge(  
          b => b.GetArticleWrapperBody(cmsResourceUri));
        if (_partialRawXmlServiceCache != null)
          _partialRawXmlServiceCache.Purge(
            b => b.GetRawXmlBody(cmsResourceUri));

        // The returned bool is not checked, so a failed log entry does not stop the redirect.
        _articleColliderLogService.LogTemporalEvent( 
          new TemporalEvent
            {
              Name = "ARTICLE_PURGE",
              Description = cmsResourceUri.ToString(),
              Duration = 0 
            });

        // 303 See Other makes the client follow with a GET to the same path, which this route then
        // declines because it is not a POST.
        return new RouteData(this, new RedirectHandler(httpContext.Request.Path, 303, "See other"));
      }

      return null;
    }

    /// <summary>
    /// Returning null means this route never generates outgoing URLs.
    /// </summary>
    public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
    {
      return null;
    }
  }
}
