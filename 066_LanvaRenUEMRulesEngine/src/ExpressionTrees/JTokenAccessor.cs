/*
 * Resolves paths against Newtonsoft JSON tokens for the expression tree and reports whether a
 * result is an array or null.
 */
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    public class JTokenAccessor : IAccessor<JToken, JArray>
    {
        public static JTokenAccessor Instance { get; } = new();

        private JTokenAccessor() { }

        public JToken? Access(JToken ctx, string path)
        {
            if (ctx is null) return null;

            if (path.IndexOf('.') == -1 &&
                ctx is JObject jTokenAsObject)
            {
                // on properties
                return jTokenAsObject[path];
            }
            // Dotted paths and non-object tokens go through SelectToken, which yields null when
            // nothing matches.
            return ctx.SelectToken(path);
        }

        public JArray? AsArray(JToken ctx) => ctx as JArray;

        public bool IsArray(JToken ctx) => ctx is JArray;
        /// <summary>
        /// Both a missing token and a JSON null literal count as null.
        /// </summary>
        public bool IsNull(JToken ctx) => ctx == null || ctx.Type == JTokenType.Null;
    }
}
