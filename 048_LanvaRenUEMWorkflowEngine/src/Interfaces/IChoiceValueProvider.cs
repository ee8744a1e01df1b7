/*
 * Asynchronously supplies a JSON value for a choice step from the step's execution context and any
 * string arguments.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IChoiceValueProvider
    {
        Task<JToken> GetValueAsync(StepExecutionContext context, params string[] arguments);
    }
}
