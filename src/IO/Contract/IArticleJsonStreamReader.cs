/*
 * Declares the contract for reading an ArticleWrapper out of a stream.
 */
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.IO.Contract
{
  public interface IArticleJsonStreamReader
  {
    ArticleWrapper GetArticle(System.IO.Stream stream);
  }
}
