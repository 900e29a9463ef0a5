// SLM.Diagnostics.SLMLog, as CustomGroupingDAO names the log: the same log as SLM.DAO.SLMLog.
namespace SLM.Diagnostics
{
    public class SLMLog : SLM.DAO.SLMLog
    {
    }
}
