/*
 * Resolves a CMS article for each matching request and picks how it is served. The body comes from
 * the partial service by resource URI; an expired article gets a 404 handler. Otherwise agents and
 * on-duty staff are filled in from the article family's shared members. The article is then
 * returned as JSON when getdata=json, or routed through the base class's mappings. CMS exceptions
 * become not-found, raw HTML or redirect handlers.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using EVVEVAN.WCMS.Web.Mvc.Extensions;
using EVVEVAN.WCMS.Web.Mvc.HttpHandlers;
using EVVEVAN.WCMS.Web.Mvc.IO;
using EVVEVAN.WCMS.Web.Mvc.IO.Contract;
using EVVEVAN.WCMS.Web.Mvc.IO.Model;
using EVVEVAN.WCMS.Web.Mvc.Routing;

namespace EVVEVAN.WCMS.Web.Mvc.SpecializedRoutes
{
  public class PartialWrapperProxyRoute : WcmsRouteBase
  {
    private readonly Uri _cmsSiteRoot;
    private readonly IPartialArticleWrapperService _partialArticleWrapperService;

    public PartialWrapperProxyRoute(string url, IEnumerable<WebCmsMapping> wcmsRouteMappings, Uri cmsSiteRoot)
      : base(url, wcmsRouteMappings)
    {
      // Resolved once at construction, so the DependencyResolver must be configured before this
      // route is created; the one instance serves every request.
      _partialArticleWrapperService = DependencyResolver.Current.GetService<IPartialArticleWrapperService>();
      _cmsSiteRoot = cmsSiteRoot;
    }

    public override RouteData GetRouteData(HttpContextBase httpContext)
    {
      var baseRouteData = base.GetRouteData(httpContext);

      if(baseRouteData == null)
      {
        return null;
      }

      var cmsResourceUri = httpContext.Request.GetCmsResourceUri(_cmsSiteRoot);

      try
      {
        var articleWrapper = _partialArticleWrapperService.GetArticleWrapperBody(cmsResourceUri);

        if (articleWrapper == null)
        {
          // A null body lets later routes try the request.
          return null;
        }
        
        // The stored expiry is treated as UTC whatever its kind. DateTime.MinValue means no
        // expiry, so a default expiry never triggers the 404.
        var expiryUtcTime = DateTime.SpecifyKind(articleWrapper.ExpiryTime, DateTimeKind.Utc);

        if (expiryUtcTime < DateTime.UtcNow && expiryUtcTime > DateTime.MinValue)
        {
          return new RouteData(this, new NotFoundHandler());
        }

        // The front-page flag is part of the family URL, so front pages and articles at the same
        // URI get different shared members.
        var articleFamilyUrl = new CmsArticleFamilyUrl(cmsResourceUri, articleWrapper.IsFrontPage());

        System.Diagnostics.Debug.WriteLine("Article family is: " + articleFamilyUrl);
        var articleWrapperPartials = _partialArticleWrapperService.GetCommonMembers(articleFamilyUrl);

        articleWrapper.Agents = articleWrapperPartials.MetaAgents;
        articleWrapper.NewsroomOnDutyStaff = articleWrapperPartials.NewsroomOnDutyStaff;
        // The comparison is exact and case-sensitive, so getdata=JSON falls through to the mapped
        // route instead.
        if (httpContext.Request.QueryString["getdata"] == "json")
          return new RouteData(this, new JsonResultHandler(articleWrapper));
        else
          return GetRouteData(articleWrapper);
      }
      catch (CmsResourceNotFoundException)
      {
        // A missing CMS resource is answered with a 404 handler here rather than passed to later
        // routes.
        return new RouteData(this, new NotFoundHandler());
      }
      catch (CmsResourceIsNotArticleWrapperException cnas)
      {
        // A resource that is not an article wrapper is served as the HTML string carried by the
        // exception.
        return new RouteData(this, new HtmlResultHandler(cnas.HtmlString));
      }
      catch (CmsResourceIsRedirectException cre)
      {
        return new RouteData(this, new RedirectHandler(cre.Location, cre.HttpStatusCode, cre.HttpStatusDescription));
      }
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
