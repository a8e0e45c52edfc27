/*
 * Marker exception with no extra data; its serialization constructor reads nothing from the
 * supplied info.
 */
using System;
using System.Runtime.Serialization;

namespace EVVEVAN.WCMS.Web.Mvc.IO {
    [Serializable]
    public class CmsResourceNotFoundException : Exception {
        public CmsResourceNotFoundException() {}

        public CmsResourceNotFoundException(SerializationInfo info, StreamingContext context) {}
    }
}
