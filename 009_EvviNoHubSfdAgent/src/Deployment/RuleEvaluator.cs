using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Deployment.Utils;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Utils;
using static EvviNo.Hub.SfdAgent.Common.ArrayExtensions;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// A class to evaluate <see cref="System.String" /> rule and return evaluation result.
    /// </summary>
    public class RuleEvaluator : IRuleEvaluator
    {
        private readonly ISys sys;

        /// <summary>
        /// Creates new instance of the <see cref="RuleEvaluator" /> class.
        /// </summary>
        /// <param name="sys">An instance of the interface <see cref="ISys" /> class.</param>
        public RuleEvaluator(ISys sys)
        {
            this.sys = sys;
        }

        /// <summary>
        /// Evaluates <see cref="System.String" /> rule and returns evaluation result.
        /// </summary>
        /// <param name="rule">A string to be kept in MSI's ConditionTable.</param>
        /// <param name="properties">Properties required to evaluate the criteria.</param>
        /// <param name="result">Evaluation result.</param>
        /// <returns>True if successfull else false.</returns>
        /// <exception cref="ArgumentException">Argument is null or empty.</exception>
        public bool EvaluateRule(string rule, IDictionary<string, Func<object>> properties, out bool result)
        {
            if (string.IsNullOrEmpty(rule) || properties == null)
            {
                Logger.TraceSource.Error($"Bad args. Rule {nameof(string.IsNullOrEmpty)}:{string.IsNullOrEmpty(rule)}, Properties Is Null: {properties == null}");
                throw new ArgumentException(string.IsNullOrEmpty(rule) ? nameof(rule) : nameof(properties));
            }

            result = false;

#pragma warning disable CCN0002 // CCN counter did not understand how to count this if statement
            var parser = new RuleParser(sys);
            if (!parser.Parse(rule, out var root))
            {
                Logger.TraceSource.Error("RuleParser::Parse(" + rule + ") method failed.");
                return false;
            }

            if (!SyntaxTreeEvaluator.Evaluate(root, properties, out var value))
            {
                Logger.TraceSource.Error("Rule " + rule + " evaluation failed.");
                return false;
            }

            if (value.ChangeType(out result))
            {
                Logger.TraceSource.Information($"Rule string {rule} evaluated to {result}.");
                return true;
            }

            if (value is string stringValue)
            {
                result = stringValue?.Length > 0;
            }
            else if (value.IsEnumerable(out IEnumerable items))
            {
                result = items.FirstOrDefault() != null;
            }
            else
            {
                result = false;
            }

            Logger.TraceSource.Information($"Rule string {rule} evaluated to {result}.");
            return true;
        }
    }

    /// <summary>
    /// Helper class shared only with classes of the assembly.
    /// </summary>
    public static class RuleEvaluatorExtensions
    {
        /// <summary>
        /// Change an object type to the destinated type.
        /// </summary>
        /// <typeparam name="T">Destination type.</typeparam>
        /// <param name="result">Object to change type.</param>
        /// <param name="value">Value changed to <typeparamref name="T" /> destination type.</param>
        /// <returns>True of successfull else false.</returns>
        public static bool ChangeType<T>(this object result, out T value)
        {
            if (!(result is bool) && result != null && result.GetTag<PropertyType>() == PropertyType.Reg && typeof(T) == typeof(bool))
            {
                result = true;
                value = (T)result;
                return true;
            }

            return result.TryCast(out value);
        }
    }
}
