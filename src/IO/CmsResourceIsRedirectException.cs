/*
 * Exception carrying a redirect target, status code and status description. Its
 * binary-serialization support writes these three values and restores them on deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace EVVEVAN.WCMS.Web.Mvc.IO {
    [Serializable]
    public class CmsResourceIsRedirectException : Exception {
        public string Location { get; set; }
        public int HttpStatusCode { get; set; }
        public string HttpStatusDescription { get; set; }

        public CmsResourceIsRedirectException() {}
        public CmsResourceIsRedirectException(SerializationInfo info, StreamingContext context) : base(info, context) {
            if (info != null) {
                // A missing entry ends the restore without error; that property and those read
                // after it keep their default values.
                try {
                    Location = info.GetString("Location");
                    HttpStatusCode = info.GetInt32("HttpStatusCode");
                    HttpStatusDescription = info.GetString("HttpStatusDescription");
                } catch { }
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            // These keys must match the names read back in the serialization constructor.
            info.AddValue("Location", Location);
            info.AddValue("HttpStatusCode", HttpStatusCode);
            info.AddValue("HttpStatusDescription", HttpStatusDescription);
        }
    }
}
