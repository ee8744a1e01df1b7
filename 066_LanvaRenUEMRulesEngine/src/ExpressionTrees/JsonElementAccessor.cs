/*
 * Walks a JsonElement along a rule path by splitting it on ExpressionTree.AccessorSplitter and
 * applying SelectNode once per segment, then answers null and array questions about the element it
 * reaches. The constructor is private, so the single Instance is shared.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using LanvaRen.UEM.RulesEngine.Extensions;

namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    public class JsonElementAccessor : IAccessor<JsonElement, IEnumerable<JsonElement>>
    {
        private JsonElementAccessor()
        {
        }
        public static JsonElementAccessor Instance { get; } = new JsonElementAccessor();

        public JsonElement Access(JsonElement ctx, string path)
        {
            foreach (string accessor in path.Split(ExpressionTree.AccessorSplitter))
            {
                ctx = ctx.SelectNode(accessor);
            }
            return ctx;
        }

        public IEnumerable<JsonElement> AsArray(JsonElement ctx)
        {
            if(ctx.ValueKind == JsonValueKind.Null)
            {
                // A JSON null yields a null sequence instead of an enumerator. Other non-array
                // kinds reach EnumerateArray, which throws InvalidOperationException.
                return null;
            }
            return ctx.EnumerateArray();
        }

        public bool IsArray(JsonElement ctx)
        {
            return ctx.ValueKind == JsonValueKind.Array;
        }

        public bool IsNull(JsonElement ctx)
        {
            return ctx.ValueKind == JsonValueKind.Null;
        }
    }

}
