/*
 * Evaluates a choice rule tree against JSON data and returns whether it holds. ExecuteChoiceAsync
 * passes the rule to ExecuteChoiceRulesAsync, which recurses through And and Or branches and sends
 * each leaf to ExecuteRulesAsync. That method gathers the tokens the rule's variable points at and
 * hands them, with the operator and comparison value, to the injected rule executor. A variable is
 * either a JSON path into the supplied data or, when it parses as a provider reference, a path
 * into the result of a named value provider taken from the service factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.Factories;
using LanvaRen.UEM.WorkflowEngine.Entity;
using Task = System.Threading.Tasks.Task;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Newtonsoft.Json.Linq;
using LanvaRen.UEM.WorkflowEngine.Extensions;

namespace LanvaRen.UEM.WorkflowEngine.Services
{

    public class ChoiceExecutor : IChoiceExecutor
    {
        private readonly IRuleExecutor executor;
        private readonly IServiceFactory serviceFactory;

        public ChoiceExecutor(IRuleExecutor executor, IServiceFactory serviceFactory)
        {
            this.executor = executor;
            this.serviceFactory = serviceFactory;
        }

        public async Task<bool> ExecuteChoiceAsync(JToken choiceData, ChoiceRule choiceRule, StepExecutionContext context)
        {
            return await this.ExecuteChoiceRulesAsync(choiceData, choiceRule, context);

        }

        private async Task<bool> ExecuteRulesAsync(JToken choiceData,ChoiceRule choiceRule, StepExecutionContext context)
        {
            var matchedNodes = await GetMatchingValuesAsync(choiceData,choiceRule,context);
            var result = matchedNodes != null;
            // Leaf rules must carry an operator, because .Value is read on the nullable operator
            // type here.
            result = result && this.executor.ExecuteRules(context.WorkflowUuid, matchedNodes, choiceRule.ComparisionOperatorType.Value, choiceRule.ComparisionValue);
            return result;
        }

        private async Task<IEnumerable<JToken>> GetMatchingValuesAsync(JToken deviceState, ChoiceRule choiceRule, StepExecutionContext context)
        {
            if (!choiceRule.TryParseArnVariable(out var providerInfo))
            {
                // This returns the lazy SelectTokens sequence, so the path is only walked when the
                // rule executor enumerates it; the provider branch below materialises its matches
                // with ToList instead.
                return deviceState.SelectTokens(choiceRule.Variable);
            }

            var resultToken = await GetValueProvider(providerInfo.ValueProviderName).GetValueAsync(context, providerInfo.Arguments.ToArray());
            return resultToken.SelectTokens(providerInfo.Variable).ToList();
        }

        private IChoiceValueProvider GetValueProvider(string providerName)
        {
            var instance = this.serviceFactory.GetInstance<IChoiceValueProvider>(providerName);

            if (instance == null)
            {
                // An unregistered provider name fails the whole evaluation with ArgumentException
                // rather than making the rule evaluate to false.
                throw new ArgumentException($"'{providerName}' type is not registered");
            }

            return instance;
        }

        private async Task<bool> ExecuteChoiceRulesAsync(JToken choiceData, ChoiceRule choiceRule, StepExecutionContext context)
        {
            switch (choiceRule.ComparisionOperatorType)
            {
                case ComparisionOperatorType.And:
                    // Child rules run concurrently through Task.WhenAll; an empty And list yields
                    // true from All, and an empty Or list yields false from Any.
                    var andResults = await Task.WhenAll(choiceRule.And.Select(x => this.ExecuteChoiceRulesAsync(choiceData,x, context)));
                    return andResults.All(o => o);
                case ComparisionOperatorType.Or:
                    var resultsOr = await Task.WhenAll(choiceRule.Or.Select(x => this.ExecuteChoiceRulesAsync(choiceData, x, context)));
                    return resultsOr.Any(o => o);
                case ComparisionOperatorType.Not:
                    // Only Variable, operator and value are copied, and the copy goes straight to
                    // ExecuteRulesAsync, so the Not operand is evaluated as one comparison rather
                    // than recursively.
                    var newChoiceRule = new ChoiceRule { Variable = choiceRule.Not.Variable, ComparisionOperatorType = choiceRule.Not.ComparisionOperatorType, ComparisionValue = choiceRule.Not.ComparisionValue };
                    var result = await this.ExecuteRulesAsync(choiceData, newChoiceRule, context);
                    return !result;
                default:
                    return await this.ExecuteRulesAsync(choiceData,choiceRule, context);
            }
        }
    }
}
