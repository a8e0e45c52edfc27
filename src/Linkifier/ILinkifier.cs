/*
 * Declares a text processor with Start, Process and Done members, each given the current request
 * context.
 */
using System.Web.Routing;

namespace EVVEVAN.WCMS.Web.Mvc.Linkifier
{
  public interface ILinkifier
  {
    void Start(RequestContext requestContext);

    string Process(RequestContext requestContext, string subject, string param);

    void Done(RequestContext requestContext);
  }
}
