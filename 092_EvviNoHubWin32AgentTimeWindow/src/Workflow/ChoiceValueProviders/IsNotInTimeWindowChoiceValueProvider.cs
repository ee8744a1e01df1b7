using LanvaRen.UEM.TimeWindow.Entities;
using LanvaRen.UEM.TimeWindow.Extensions;
using LanvaRen.UEM.TimeWindow.Services;
using LanvaRen.UEM.WorkflowEngine.Interfaces;

using EnsureThat;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json.Linq;

using System.Linq;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.TimeWindow.Workflow.ChoiceValueProviders
{
    /// <summary>
    /// Choice provider to determine if the device is not within the time window.
    /// </summary>
    /// <seealso cref="LanvaRen.UEM.WorkflowEngine.Interfaces.IChoiceValueProvider" />
    public class IsNotInTimeWindowChoiceValueProvider : IChoiceValueProvider
    {
        private readonly ILogger<IsNotInTimeWindowChoiceValueProvider> logger;
        private readonly ITimeWindowEvaluationService evaluationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsNotInTimeWindowChoiceValueProvider"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="evaluationService">The evaluation service.</param>
        public IsNotInTimeWindowChoiceValueProvider(
            ILogger<IsNotInTimeWindowChoiceValueProvider> logger,
            ITimeWindowEvaluationService evaluationService)
        {
            this.logger = logger;
            this.evaluationService = evaluationService;
        }

        /// <summary>
        /// Gets the choice value for the Workflow Engine.
        /// </summary>
        /// <param name="context">The StepExecutionContext instance.</param>
        /// <param name="arguments">The vector of arguments.</param>
        /// <returns>
        /// The choice value as JSON token.
        /// </returns>
        public async Task<JToken> GetValueAsync(StepExecutionContext context, params string[] arguments)
        {
            // As in the in-window provider, invalid input throws here rather than producing a
            // false result.
            Ensure.That(context, nameof(context)).IsNotNull();
            Ensure.That(arguments, nameof(arguments)).IsNotNull();
            Ensure.That(arguments, nameof(arguments)).HasItems();

            try
            {
                logger.LogInformation("Evaluating time window for Workflow to determine if the device is NOT IN time window. Context: {@Context}, Arguments: {@Arguments}", context, arguments);

                var type = arguments.First().GetEnumMember<TimeWindowType>();
                var result = await evaluationService.EvaluateAsync(type);

                // Negates the evaluation result
                result.Value = result.IsAvailable && !result.Value;

                // This means both providers return true for a device without windows, so the two
                // checks are not exact opposites in that case.
                if (!result.IsAvailable)
                {
                    result.Value = true; // NOT IN time window gets enabled
                }

                logger.LogInformation("Evaluation result of the device NOT IN time window {@result} - Context: {@Context}, Arguments: {@Arguments}", result, context, arguments);
                return JToken.FromObject(result);
            }
            catch (System.Exception e)
            {
                logger.LogError(e, "An error occurred while evaluating time window for Workflow. Context: {@Context}, Arguments: {@Arguments}", context, arguments);
                return JToken.FromObject(new TimeWindowEvaluationResult(false));
            }
        }
    }
}
