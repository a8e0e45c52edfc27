/*
 * Body element holding one paragraph's text, which linkifiers rewrite in place.
 */
namespace DRCMSRedesign.Contracts
{
    public class ParagraphElement
    {
        public string Text { get; set; }
    }
}
