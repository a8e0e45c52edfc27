/*
 * Declares the raw XML counterpart: an article's XML body by URI, and the nodes shared by its
 * article family.
 */
using System;
using EVVEVAN.WCMS.Web.Mvc.IO.Model;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.IO.Contract
{
  public interface IPartialRawXmlService
  {
    string GetRawXmlBody(Uri cmsResourceUri);
    RawXmlCommonNodes GetRawXmlCommonNodes(CmsArticleFamilyUrl articleFamilyUrl);
  }
}
