/*
 * Orders error severities from Warning (0) through Error (1) to Fatal (2).
 */
namespace EVVEVAN.WCMS.Web.Mvc.Logging.Model
{
  public enum ErrorSeverity
  {
    Warning = 0,
    Error = 1,
    Fatal = 2
  }
}
