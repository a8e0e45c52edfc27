/*
 * Named timing record; callers store elapsed milliseconds in Duration.
 */
namespace EVVEVAN.WCMS.Web.Mvc.Logging.Model {
    public class TemporalEvent {
        public string Name { get; set; }
        public string Description { get; set; }
        public int Duration { get; set; }
    }
}
