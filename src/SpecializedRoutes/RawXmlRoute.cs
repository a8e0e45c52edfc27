/*
 * Serves a CMS posting as XML when getdata is xml or rawxml in any letter case. It fetches the raw
 * XML body and returns a 404 handler if the PostingProperties ExpiryDate has passed. Otherwise it
 * swaps in the family-shared XmlRight and inherited bottom content from the common nodes, then
 * returns the document through XmlResultHandler. The TemplateType decides front-page status, which
 * picks the article family. Unmatched requests, other getdata values and empty bodies return null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Xml.Linq;
using EVVEVAN.WCMS.Web.Mvc.Extensions;
using EVVEVAN.WCMS.Web.Mvc.HttpHandlers;
using EVVEVAN.WCMS.Web.Mvc.IO;
using EVVEVAN.WCMS.Web.Mvc.IO.Contract;
using EVVEVAN.WCMS.Web.Mvc.IO.Model;

namespace EVVEVAN.WCMS.Web.Mvc.SpecializedRoutes
{
  public class RawXmlRoute : Route
  {
    private readonly Uri _cmsSiteRoot;
    private readonly IPartialRawXmlService _partialRawXmlService;

    public RawXmlRoute(string url, Uri cmsSiteRoot)
      : base(url, new MvcRouteHandler())
    {
      // Resolved once at construction from the DependencyResolver and shared by all requests.
      _partialRawXmlService = DependencyResolver.Current.GetService<IPartialRawXmlService>();
      _cmsSiteRoot = cmsSiteRoot;
    }

    public override RouteData GetRouteData(HttpContextBase httpContext)
    {
      var baseRouteData = base.GetRouteData(httpContext);

      if (baseRouteData == null)
      {
        return null;
      }
      
      var queryString = httpContext.Request.QueryString["getdata"] ?? string.Empty;

      var allowedQuery = new[] {"xml", "rawxml"};

      // The check ignores case with the invariant culture, so GetData=XML matches; a missing
      // parameter is empty and is rejected.
      if (!allowedQuery.Any(a => string.Equals(a, queryString, StringComparison.InvariantCultureIgnoreCase)))
      {
        return null;
      }

      try
      {
        var cmsResourceUri = httpContext.Request.GetCmsResourceUri(_cmsSiteRoot);
        var rawXmlDocument = _partialRawXmlService.GetRawXmlBody(cmsResourceUri);

        // A null or empty body declines the request instead of attempting to parse it.
        if (string.IsNullOrEmpty(rawXmlDocument))
        {
          return null;
        }

        var xmlDocument = XDocument.Parse(rawXmlDocument);
        // Single requires exactly one PostingProperties element and throws otherwise; only
        // CmsResourceNotFoundException is caught below. ExpiryDate may be absent, giving null.
        var expiryDate = xmlDocument.Descendants("PostingProperties").Single().Element("ExpiryDate");

        // Casting the element to string gives null when ExpiryDate is missing, so a missing or
        // empty value means never expires. Otherwise the text must match day, period, Danish month
        // name, year, then hour and minute separated by a period, read as local time; other text
        // throws FormatException.
        var expiryTime = string.IsNullOrEmpty((string)expiryDate) ? DateTime.MaxValue : DateTime.ParseExact(expiryDate.Value, "dd. MMMM yyyy HH.mm", CultureInfo.GetCultureInfo("da-dk"), DateTimeStyles.AssumeLocal);

        // Compared with local Now because the parse assumed local time.
        if (expiryTime < DateTime.Now)
        {
          return new RouteData(this, new NotFoundHandler());
        }
       
        var templateType = xmlDocument.Descendants("TemplateType").FirstOrDefault(); 

        // Any template other than NewsArticle counts as a front page; a missing TemplateType
        // counts as not a front page.
        var isFrontPage = templateType != null && 
                          templateType.Value != "NewsArticle";

        var cmsArticleFamilyUrl = new CmsArticleFamilyUrl(cmsResourceUri, isFrontPage);

        System.Diagnostics.Debug.WriteLine("XML Article family is: " + cmsArticleFamilyUrl);

        // As with PostingProperties, exactly one PostingContent element is required.
        var postingContent = xmlDocument.Descendants("PostingContent").Single();

        var commonNodes = _partialRawXmlService.GetRawXmlCommonNodes(cmsArticleFamilyUrl);

        var xmlRight = postingContent.Element("XmlRight");
        var xmlRightProperty = commonNodes.Get(a => a.XmlRight);
        // Replaced only when both the posting and the family nodes supply it; otherwise the
        // posting keeps its own XmlRight.
        if (xmlRight != null && xmlRightProperty != null)
          xmlRight.ReplaceWith(xmlRightProperty);

        var xmlContentBottom = postingContent.Element("XmlContentBottom");
        var xmlContentBottomProperty = commonNodes.Get(a => a.XmlContentBottom);
        if (xmlContentBottom != null && xmlContentBottomProperty != null)
        {
          var inheritedXmlContentBottom = xmlContentBottom.Element("InheritedXmlContentBottom");
          var xmlContentBottomInherit = xmlContentBottomProperty.Element("InheritedXmlContentBottom");

          // Only the InheritedXmlContentBottom child is replaced; the rest of the posting's
          // XmlContentBottom is kept.
          if (inheritedXmlContentBottom != null && xmlContentBottomInherit != null)
          {
            inheritedXmlContentBottom.ReplaceWith(xmlContentBottomInherit);
          }
        }

        // The modified document, not the original string, is what gets served.
        return new RouteData(this, new XmlResultHandler(xmlDocument));
      }
      catch (CmsResourceNotFoundException)
      {
        // A missing resource gets a 404 handler rather than falling through to later routes.
        return new RouteData(this, new NotFoundHandler());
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
