/*
 * Declares the contract for obtaining an ArticleWrapper for a URL string.
 */
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.IO.Contract
{
  public interface IArticleWrapperService
  {
    ArticleWrapper GetArticleWrapper(string url);
  }
}
