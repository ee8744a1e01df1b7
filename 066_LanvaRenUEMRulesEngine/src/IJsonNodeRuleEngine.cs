using System.Collections.Generic;
using System.Text.Json.Nodes;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;

namespace LanvaRen.UEM.RulesEngine
{
    /// <summary>
    /// Rules engine over System.Text.Json JsonNode documents.
    /// </summary>
    public interface IJsonNodeRuleEngine : IRulesEngine<System.Func<JsonNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>, JsonNode, bool>
    {
    }
}
