/*
 * Declares evaluating a choice rule against JSON data within a step execution context, yielding
 * true or false.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Services
{
    public interface IChoiceExecutor
    {
        Task<bool> ExecuteChoiceAsync(JToken  choiceData, Entity.ChoiceRule  choiceRule, Interfaces.StepExecutionContext  context);
    }
}
