using System;
using System.Collections.Generic;

namespace EvviNo.Hub.SfdAgent.Deployment
{

    /// <summary>
    /// Exposes a rule evaluation interface.
    /// </summary>
    public interface IRuleEvaluator
    {
        /// <summary>
        /// Evaluates the specified rule by querying the properties as required.
        /// </summary>
        /// <param name="rule">Rule string to evaluate; multiple expressions can be concatenated with &amp; and |, and sub-expressions can be encapsulated in parentheses, e.g. (P1 eq 2 | P2 eq 3) &amp; P3 eq 5</param>
        /// <param name="properties">Property evaluation table mapping variable names with a function that returns the object to evaluate.</param>
        /// <param name="result">Returns the result from the evaluation if the function returns <c>true</c>.</param>
        /// <returns>Returns <c>true</c> if the evaluation succeeded; otherwise <c>false</c>.</returns>
        bool EvaluateRule(string rule, IDictionary<string, Func<object>> properties, out bool result);
    }
}
