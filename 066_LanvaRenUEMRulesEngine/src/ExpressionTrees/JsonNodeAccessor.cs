/*
 * Resolves paths against mutable System.Text.Json nodes by walking them one segment at a time, and
 * reports whether a node is an array or null.
 */
using System.Text.Json.Nodes;

using LanvaRen.UEM.RulesEngine.Extensions;

namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    public class JsonNodeAccessor : IAccessor<JsonNode, JsonArray>
    {
        public static JsonNodeAccessor Instance { get; } = new();

        private JsonNodeAccessor()
        {
        }

        public JsonNode? Access(JsonNode ctx, string path)
        {
            // Each segment produced by AccessorSplitter narrows ctx in turn, and the last node
            // reached is returned.
            foreach (var element in path.Split(ExpressionTree.AccessorSplitter))
            {
                ctx = JsonEx.SelectNode(ctx, element);
            }

            return ctx;
        }

        public JsonArray? AsArray(JsonNode ctx) => ctx?.AsArray();

        public bool IsArray(JsonNode ctx) => ctx is JsonArray;
        public bool IsNull(JsonNode ctx) => ctx is null;
    }
}
