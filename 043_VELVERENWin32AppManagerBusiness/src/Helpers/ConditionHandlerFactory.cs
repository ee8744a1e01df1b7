/*
 * Resolves condition handlers from the service provider by a key built from the condition enum's
 * member name, and runs each condition of a given type, parsed from an XML payload, through its
 * handler in order. CheckForConditionsAsync stops at the first condition whose status is not
 * Success and returns that handler's result. It keeps the smallest SetFrequency seen so far,
 * starting from 9. Any exception, including one from parsing or from a handler, is logged and
 * answered with a freshly constructed ExecutionResult.
 */
using System;
using System.Threading.Tasks;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.TimeWindow.Extensions;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AppManagerBusiness.Conditions.Handlers;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.AppManagerBusiness.Helpers
{
    /// <summary>
    /// Factory class for handler based on condition.
    /// </summary>
    public class ConditionHandlerFactory : IConditionHandlerFactory
    {
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConditionHandlerFactory"/> class.
        /// </summary>
        /// <param name="serviceProvider">service provider.</param>
        public ConditionHandlerFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <inheritdoc/>
        public IConditionHandler CreateObject(ConditionsEnum conditionsEnum)
        {
            // Keyed lookup: a condition whose member name is X resolves the registration
            // "ConditionHandler.X". A lookup that throws yields null instead of an exception.
            try
            {
                // To be used in Service constructor for creating an object
                return serviceProvider.GetService<IConditionHandler>($"ConditionHandler.{conditionsEnum.GetEnumMemberName()}") ?? null;
            }
            catch (Exception)
            {
                // Null value returned as 'CommandHandler' will be invalid for some commands
                return null;
            }
        }

        /// <inheritdoc/>
        public async Task<ExecutionResult> CheckForConditionsAsync(IProvisionJobParser provisionJobParser, string xmlPayLoad, ConditionType conditionType)
        {
            var conditionResult = new ExecutionResult();
            // Starting cap for the frequency. Handlers returning 12, 5 and 7 take it to 9, then 5,
            // then 5, so the result carries 5. With no conditions it stays 9.
            var minimumFrequency = 9;
            try
            {
                var conditions = provisionJobParser.GetConditions(xmlPayLoad, conditionType);

                foreach (var condition in conditions)
                {
                    var handler = CreateObject(condition.Condition);
                    var executionResult = await handler.ProcessConditionAsync(condition).ConfigureAwait(false);
                    if (executionResult.SetFrequency < minimumFrequency)
                    {
                        minimumFrequency = executionResult.SetFrequency;
                    }

                    // The failing result is returned with its frequency lowered to the minimum
                    // over this and all earlier conditions. Later conditions are not run.
                    if (executionResult.ConditionStatus != ConditionResultStatus.Success)
                    {
                        executionResult.SetFrequency = minimumFrequency;
                        return executionResult;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Error occured while processing the condition.");
                return conditionResult;
            }

            // Reached only when every condition succeeded, including when there were none.
            conditionResult.ConditionStatus = ConditionResultStatus.Success;
            conditionResult.SetFrequency = minimumFrequency;
            return conditionResult;
        }
    }
}
