using VELVEREN.Win32.AppManagerBusiness.Conditions.Handlers;
using VELVEREN.Win32.Utilities;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;

namespace VELVEREN.Win32.AppManagerBusiness.Helpers
{
    /// <summary>
    /// Factory to create condition handler objects
    /// </summary>
    public interface IConditionHandlerFactory
    {
        /// <summary>
        /// Create and return the required condition type
        /// </summary>
        /// <param name="conditionsEnum">Enum type for corresponding creation</param>
        /// <returns>Condition handler object</returns>
        IConditionHandler CreateObject(ConditionsEnum conditionsEnum);

        /// <summary>
        /// Check if conditions specified within XML need to be executed
        /// </summary>
        /// <param name="provisionJobParser">Manifest parser to retrieve condition payload</param>
        /// <param name="xmlPayLoad">Manifest xml</param>
        /// <returns>True if all conditions are execeuted else false</returns>
        Task<ExecutionResult> CheckForConditionsAsync(IProvisionJobParser provisionJobParser, string xmlPayLoad, ConditionType conditionType);
    }
}
