/*
 * Declares logging of temporal events and of error events with a severity, each returning a bool.
 */
using EVVEVAN.WCMS.Web.Mvc.Logging.Model;

namespace EVVEVAN.WCMS.Web.Mvc.Logging.Contract
{
  public interface IArticleColliderLogService
  {
    bool LogTemporalEvent(TemporalEvent temporalEvent);
    bool LogErrorEvent(ErrorLogEvent errorLogEvent, ErrorSeverity severity);
  }
}
