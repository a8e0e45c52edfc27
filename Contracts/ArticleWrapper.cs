using System;
using System.Collections.Generic;

namespace DRCMSRedesign.Contracts
{
    /// <summary>
    /// An article or front page as the CMS sends it in its article JSON.
    /// </summary>
    public class ArticleWrapper
    {
        public string TemplateName { get; set; }
        public string Path { get; set; }
        /// <summary>
        /// Body elements, each typed by the "$type" of the article JSON; ParagraphElement is one.
        /// </summary>
        public List<object> Body { get; set; }
        public DateTime ExpiryTime { get; set; }
        public List<Agent> Agents { get; set; }
        public List<Person> NewsroomOnDutyStaff { get; set; }
    }
}
