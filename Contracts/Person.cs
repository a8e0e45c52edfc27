/*
 * Person with no members; ArticleWrapper.NewsroomOnDutyStaff holds a list of these.
 */
namespace DRCMSRedesign.Contracts
{
    public class Person
    {
    }
}
