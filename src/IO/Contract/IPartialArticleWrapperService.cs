/*
 * Declares a service that fetches an article's body by resource URI and, separately, the members
 * shared across its article family.
 */
using System;
using EVVEVAN.WCMS.Web.Mvc.IO.Model;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.IO.Contract
{
  public interface IPartialArticleWrapperService
  {
    ArticleWrapper GetArticleWrapperBody(Uri cmsResourceUri);
    ArticleWrapperCommonMembers GetCommonMembers(CmsArticleFamilyUrl articleFamilyUrl);
  }
}
