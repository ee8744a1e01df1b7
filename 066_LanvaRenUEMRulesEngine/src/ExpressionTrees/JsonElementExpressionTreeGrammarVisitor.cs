/*
 * Makes the grammar visitor build expression tree nodes over System.Text.Json elements, where
 * arrays are handled as an IEnumerable of JsonElement.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    public class JsonElementExpressionTreeGrammarVisitor : ExpressionTreeGrammarVisitor<JsonElement, IEnumerable<JsonElement>>
    {
        protected override ExpressionTree<JsonElement, IEnumerable<JsonElement>> NewExpressionTreeNode() =>
            new ExpressionTree<JsonElement, IEnumerable<JsonElement>>(
                JsonElementAccessor.Instance,
                JsonElementDeserializer.Instance);
    }
}
