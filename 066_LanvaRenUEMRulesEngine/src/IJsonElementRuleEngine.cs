using System.Collections.Generic;
using System.Text.Json;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;

namespace LanvaRen.UEM.RulesEngine
{
    /// <summary>
    /// Rules engine over System.Text.Json JsonElement documents.
    /// </summary>
    public interface IJsonElementRuleEngine : IRulesEngine<System.Func<JsonElement, IDictionary<string, object>, IEvaluationDebugLogger, bool>, JsonElement, bool>
    {
    }
}
