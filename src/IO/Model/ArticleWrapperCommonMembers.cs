/*
 * Plain settable holder for two lists, agents and people, with no behavior.
 */
using System.Collections.Generic;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.IO.Model {
    public class ArticleWrapperCommonMembers {
        public List<Agent> MetaAgents { get; set; }
        public List<Person> NewsroomOnDutyStaff { get; set; }
    }
}
