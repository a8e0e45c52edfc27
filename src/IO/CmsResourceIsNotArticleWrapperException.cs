/*
 * Exception carrying the HTML page that came back where article JSON was expected; the HTML is
 * kept when the exception is serialized.
 */
using System;
using System.Runtime.Serialization;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.IO
{
    [Serializable]
    public class CmsResourceIsNotArticleWrapperException : Exception
    {
        public string HtmlString { get; set; }

        public CmsResourceIsNotArticleWrapperException()
        {

        }

        public CmsResourceIsNotArticleWrapperException(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
                try
                {
                    // GetObjectData writes HtmlString only when it is set, so the entry can be
                    // absent. GetString then throws, and the empty catch leaves HtmlString null.
                    HtmlString = info.GetString("HtmlString");
                } catch
                {
                }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            if (HtmlString != null) info.AddValue("HtmlString", HtmlString);
        }
    }
}   
