/*
 * Makes the grammar visitor build expression tree nodes over Newtonsoft tokens, wiring in the
 * shared JToken accessor and deserializer.
 */
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    public class JTokenExpressionTreeGrammarVisitor : ExpressionTreeGrammarVisitor<JToken, JArray>
    {
        protected override ExpressionTree<JToken, JArray> NewExpressionTreeNode() =>
            new(
                JTokenAccessor.Instance,
                JTokenDeserializer.Instance);
    }
}
