/*
 * Agent with no members; ArticleWrapper.Agents holds a list of these.
 */
namespace DRCMSRedesign.Contracts
{
    public class Agent
    {
    }
}
