/*
 * Error record stamped with local time on creation. Built from an exception, it stores "Type:
 * message" and the stack trace.
 */
using System;

namespace EVVEVAN.WCMS.Web.Mvc.Logging.Model {
    public class ErrorLogEvent {
        public string ApplicationPath { get; set; }
        public string RequestUrl { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public DateTime Date { get; set; }

        public ErrorLogEvent() {
            Date = DateTime.Now;
        }

        public ErrorLogEvent(Exception e) : this() {
            Message = e.GetType().Name + ": " + e.Message;
            StackTrace = e.StackTrace;    
        }
    }
}
