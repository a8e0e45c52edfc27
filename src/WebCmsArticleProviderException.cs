using System;
using EVVEVAN.WCMS.Web.Mvc.HttpHandlers;

namespace EVVEVAN.WCMS.Web.Mvc
{
  /// <summary>
  /// Exception which indicates that site had a problem communicating with the CMS
  /// </summary>
  public class WebCmsArticleProviderException : Exception
  {
    /// <summary>
    /// Carries only a message; there is no inner exception overload.
    /// </summary>
    public WebCmsArticleProviderException(string message) : base(message)
    {
    }
  }
}
