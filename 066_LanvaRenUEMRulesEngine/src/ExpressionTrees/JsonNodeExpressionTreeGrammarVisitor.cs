/*
 * Makes the grammar visitor build expression tree nodes over System.Text.Json nodes, wiring in the
 * shared JsonNode accessor and deserializer.
 */
using System.Text.Json.Nodes;

namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    public class JsonNodeExpressionTreeGrammarVisitor : ExpressionTreeGrammarVisitor<JsonNode, JsonArray>
    {
        protected override ExpressionTree<JsonNode, JsonArray> NewExpressionTreeNode() =>
            new(
                JsonNodeAccessor.Instance,
                JsonNodeDeserializer.Instance);
    }
}
