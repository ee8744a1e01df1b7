using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AppManagerBusiness.Conditions.Handlers
{
    /// <summary>
    /// Evaluates one kind of provisioning condition (registered keyed "ConditionHandler." plus the
    /// condition's name).
    /// </summary>
    public interface IConditionHandler
    {
        /// <summary>
        /// Checks the condition; the result tells whether it is met and how often to check again.
        /// </summary>
        Task<ExecutionResult> ProcessConditionAsync(BaseCondition baseCondition);
    }
}
