/*
 * Specialises the rules engine to JToken contexts; a compiled rule is a delegate that takes the
 * token, a dictionary and a debug logger and returns bool.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;

namespace LanvaRen.UEM.RulesEngine
{
    public interface IJTokenRuleEngine : IRulesEngine<System.Func<JToken, IDictionary<string, object>, IEvaluationDebugLogger, bool>, JToken, bool>
    {
        CompileExpressionWithAttributesResult CompileExpressionWithAttributes(string expression);
    }
}
