/*
 * Reads the body of a Not rule as a single leaf comparison and writes it back through
 * ChoiceRuleSerializer's contract-based writer.
 */
using System;
using System.Linq;

using LanvaRen.UEM.WorkflowEngine.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.WorkflowEngine
{
    public class NotRuleConverter : JsonConverter
    {
        public override bool CanRead => true;

        public override bool CanConvert(Type objectType)
        {
            return typeof(Not).IsAssignableFrom(objectType) || typeof(Not) == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject not = JObject.Load(reader);

            // "Variable" is required; without it ToString is called on null and throws.
            Not notRule = new Not
            {
                Variable = not["Variable"].ToString()
            };
            // Uses the same rule as choice leaves: exactly one operator key from Rules must be
            // present, or Single throws. Because And, Or and Not are not in Rules, a combinator
            // nested under Not cannot be read here.
            notRule.ComparisionOperatorType = ChoiceRuleSerializer.Rules.Single(k => not.ContainsKey(k.Key)).Value.Value;
            notRule.ComparisionValue = not[notRule.ComparisionOperatorType.ToString()];

            return notRule;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            ChoiceRuleSerializer.WriteJson(writer, value, serializer);
        }
    }
}
