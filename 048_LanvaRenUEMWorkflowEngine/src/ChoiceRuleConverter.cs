/*
 * Converts workflow choice rules between JSON and ChoiceRule objects for Json.NET.
 * ChoiceRuleConverter hands both directions to the static ChoiceRuleSerializer. On read, a JSON
 * array of rule objects becomes a List<ChoiceRule>. Each object is either a combinator ("And"/"Or"
 * holding nested arrays, "Not" holding one rule) or a leaf, whose operator is the one key that
 * matches a name in Rules and whose operand is stored under that key. On write, the same shape is
 * rebuilt from each object's Json.NET contract: the operator type and its value fold back into one
 * property named after the operator. Rules is shared with NotRuleConverter, which reads leaf rules
 * under "Not" the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LanvaRen.UEM.WorkflowEngine
{
    public class ChoiceRuleConverter : JsonConverter
    {
        public override bool CanRead => true;

        public override bool CanConvert(Type objectType)
        {
            // Accepts ChoiceRule and its subtypes, plus List<ChoiceRule> and types derived from
            // it, so both single rules and rule lists route here.
            return typeof(ChoiceRule).IsAssignableFrom(objectType) || typeof(ChoiceRule) == objectType || typeof(List<ChoiceRule>).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // objectType and existingValue are not used, and the result is a List<ChoiceRule>
            // whatever the target type is.
            return ChoiceRuleSerializer.ReadJson(reader);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            ChoiceRuleSerializer.WriteJson(writer, value, serializer);
        }
    }

    /// <summary>
    /// ChoiceRuleSerializer class
    /// </summary>
    internal static class ChoiceRuleSerializer
    {
        /// <summary>
        /// Maps each leaf operator's enum name to its value; reading finds a rule's operator by
        /// checking which of these names appears as a key on the JSON object. And, Or and Not have
        /// no entry, so they are never taken as leaf operators. ChoiceRule takes the nullable value
        /// directly, while NotRuleConverter unwraps it.
        /// </summary>
        public static readonly Dictionary<string, ComparisionOperatorType?> Rules = new Dictionary<string, ComparisionOperatorType?>
        {
            {ComparisionOperatorType.StringEquals.ToString(), ComparisionOperatorType.StringEquals},
            {ComparisionOperatorType.VersionEquals.ToString(), ComparisionOperatorType.VersionEquals},
            {ComparisionOperatorType.VersionGreaterThan.ToString(), ComparisionOperatorType.VersionGreaterThan},
            {ComparisionOperatorType.VersionLessThan.ToString(), ComparisionOperatorType.VersionLessThan},
            {ComparisionOperatorType.NumericGreaterThanEquals.ToString(), ComparisionOperatorType.NumericGreaterThanEquals},
            {ComparisionOperatorType.NumericEquals.ToString(), ComparisionOperatorType.NumericEquals},
            {ComparisionOperatorType.NumericGreaterThan.ToString(), ComparisionOperatorType.NumericGreaterThan},
            {ComparisionOperatorType.NumericLessThanEquals.ToString(), ComparisionOperatorType.NumericLessThanEquals},
            {ComparisionOperatorType.VersionGreaterThanEquals.ToString(), ComparisionOperatorType.VersionGreaterThanEquals},
            {ComparisionOperatorType.VersionLessThanEquals.ToString(), ComparisionOperatorType.VersionLessThanEquals},
            {ComparisionOperatorType.NumericLessThan.ToString(), ComparisionOperatorType.NumericLessThan},
            {ComparisionOperatorType.NumericNotEquals.ToString(), ComparisionOperatorType.NumericNotEquals},
            {ComparisionOperatorType.Contains.ToString(), ComparisionOperatorType.Contains},
            {ComparisionOperatorType.StringIncludes.ToString(), ComparisionOperatorType.StringIncludes},
            {ComparisionOperatorType.StringNotIncludes.ToString(), ComparisionOperatorType.StringNotIncludes},
            {ComparisionOperatorType.StringStartsWith.ToString(), ComparisionOperatorType.StringStartsWith},
            {ComparisionOperatorType.BooleanEquals.ToString(), ComparisionOperatorType.BooleanEquals},
            {ComparisionOperatorType.RuleEvaluates.ToString(), ComparisionOperatorType.RuleEvaluates},
            {ComparisionOperatorType.DateTimeWithin.ToString(), ComparisionOperatorType.DateTimeWithin},
            {ComparisionOperatorType.DateTimeNotWithin.ToString(), ComparisionOperatorType.DateTimeNotWithin},
            {ComparisionOperatorType.RuleEvaluatesV2.ToString(), ComparisionOperatorType.RuleEvaluatesV2},
            {ComparisionOperatorType.TimestampLessThan.ToString(), ComparisionOperatorType.TimestampLessThan},
            {ComparisionOperatorType.TimestampLessThanEquals.ToString(), ComparisionOperatorType.TimestampLessThanEquals},
            {ComparisionOperatorType.TimestampGreaterThan.ToString(), ComparisionOperatorType.TimestampGreaterThan},
            {ComparisionOperatorType.TimestampGreaterThanEquals.ToString(), ComparisionOperatorType.TimestampGreaterThanEquals},
            {ComparisionOperatorType.TimestampEquals.ToString(), ComparisionOperatorType.TimestampEquals}
        };

        /// <summary>
        /// Writes recursively: collections become arrays, and single rules become objects built by
        /// walking the Json.NET contract properties of their runtime type.
        /// </summary>
        public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var type = value.GetType();
            // Any IEnumerable<ChoiceRule>, whether the top-level list or an And/Or child list, is
            // written as a JSON array, with each element written by recursion.
            var rules = value as IEnumerable<ChoiceRule>;
            if (rules != null)
            {
                writer.WriteStartArray();
                foreach (var rule in rules)
                {
                    WriteJson(writer, rule, serializer);
                }

                writer.WriteEndArray();
                return;
            }

            // The cast requires the runtime type to resolve to an object contract; any other
            // contract kind throws InvalidCastException here.
            JsonObjectContract contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(type);
            writer.WriteStartObject();
            foreach (var prop in contract.Properties)
            {
                object propVal = prop.ValueProvider.GetValue(value);
                string jsonText = prop.PropertyName;
                // Ignored properties, null values and ComparisionValue itself are skipped, since
                // ComparisionValue is emitted only under the operator's name below. Example: a
                // leaf with StringEquals and ComparisionValue "abc" comes out as "StringEquals":
                // "abc" beside its Variable.
                if (!prop.Ignored && prop.PropertyName != "ComparisionValue" && propVal != null)
                {
                    if (prop.PropertyName == "ComparisionOperatorType")
                    {
                        jsonText = ((ComparisionOperatorType)propVal).ToString();
                        // A combinator writes no operator key at all; its kind shows only through
                        // the And, Or or Not property that holds its children.
                        if (jsonText == ComparisionOperatorType.And.ToString() || jsonText == ComparisionOperatorType.Not.ToString() || jsonText == ComparisionOperatorType.Or.ToString())
                        {
                            continue;
                        }

                        // The value under the operator name is ComparisionValue, read by
                        // reflection from the runtime type, so that type needs a public property
                        // of exactly that name.
                        propVal = type.GetProperty("ComparisionValue").GetValue(value);
                    }
                    else if (prop.PropertyType == typeof(Not) || IsGenericList(prop.PropertyType))
                    {
                        // Not and list-valued properties, such as And and Or children, are
                        // serialized separately and spliced in as raw JSON instead of going
                        // through WriteValue.
                        writer.WritePropertyName(jsonText);
                        writer.WriteRawValue(JsonConvert.SerializeObject(propVal));
                        continue;
                    }

                    writer.WritePropertyName(jsonText);
                    // Remaining properties, such as Variable, Next and the operator/value pair set
                    // up above, are written as single values.
                    writer.WriteValue(propVal);
                }
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Reads JSON workflow as a string and converts into an object
        /// </summary>
        /// <param name="reader">JSON Reader</param>
        /// <returns>List of choice rules.</returns>
        public static object ReadJson(JsonReader reader)
        {
            // Input that is not a JSON array, including null, yields an empty list rather than
            // null.
            List<ChoiceRule> choiceList = new List<ChoiceRule>();

            if (reader.TokenType != JsonToken.Null && reader.TokenType == JsonToken.StartArray)
            {
                // Loads the whole array from the reader before any element is converted.
                JArray choiceListObj = JArray.Load(reader);

                foreach (var choiceProp in choiceListObj)
                {
                    var choice = new ChoiceRule();
                    // Each element is re-parsed from its text, so an element that is not a JSON
                    // object makes Parse throw.
                    JObject choiceDeserializeObject = JObject.Parse(choiceProp.ToString());

                    AddConditions(choice, choiceDeserializeObject);

                    // "Next" is required on top-level rules: without it the indexer returns null
                    // and ToString throws. Nested rules built by ChoiceListConvertor never get
                    // Next set.
                    choice.Next = choiceDeserializeObject["Next"].ToString();
                    // This flag is optional; a missing key leaves it null.
                    choice.EvaluateConditionEvenWithoutUserContext = (bool?)choiceDeserializeObject["EvaluateConditionEvenWithoutUserContext"];

                    choiceList.Add(choice);
                }
            }

            return choiceList;
        }

        /// <summary>
        /// Adds conditions to the Choice Rule.
        /// </summary>
        /// <param name="choice">The choice block.</param>
        /// <param name="choiceDeserializeObject">The unmarhsalled object, intermediate.</param>
        private static void AddConditions(ChoiceRule choice, JObject choiceDeserializeObject)
        {
            // Keys are checked in the order And, Or, Not, so an object that carries more than one
            // of them is treated as the first one matched.
            if (choiceDeserializeObject.ContainsKey("And"))
            {
                choice.And = new List<ChoiceRule>();
                choice.ComparisionOperatorType = ComparisionOperatorType.And;
                // Children are converted recursively through ChoiceListConvertor, which calls back
                // into AddConditions; a value under "And" that is not an array makes the cast
                // throw.
                choice.And.AddRange(ChoiceListConvertor((JArray)choiceDeserializeObject["And"]));
            }
            else if (choiceDeserializeObject.ContainsKey("Or"))
            {
                choice.Or = new List<ChoiceRule>();
                choice.ComparisionOperatorType = ComparisionOperatorType.Or;
                choice.Or.AddRange(ChoiceListConvertor((JArray)choiceDeserializeObject["Or"]));
            }
            else if (choiceDeserializeObject.ContainsKey("Not"))
            {
                choice.ComparisionOperatorType = ComparisionOperatorType.Not;
                // "Not" holds one rule object, which is deserialized directly as a Not instead of
                // as a list.
                choice.Not = JsonConvert.DeserializeObject<Not>(choiceDeserializeObject["Not"].ToString());
            }
            else
            {
                // A leaf must have "Variable"; without it ToString is called on null and throws.
                choice.Variable = choiceDeserializeObject["Variable"].ToString();
                // Single requires exactly one operator key, and zero or two such keys throw
                // InvalidOperationException. Example:
                // {"Variable":"v","NumericEquals":5,"Next":"s2"} gives NumericEquals.
                choice.ComparisionOperatorType = ChoiceRuleSerializer.Rules.Single(k => choiceDeserializeObject.ContainsKey(k.Key)).Value;
                // The operand is kept as the raw JToken found under the operator's key, for
                // example the token 5 in the example above.
                choice.ComparisionValue = choiceDeserializeObject[choice.ComparisionOperatorType.ToString()];
            }
        }

        /// <summary>
        /// Testing if Type is a list of values.
        /// </summary>
        /// <param name="type">The type object</param>
        /// <returns>A boolean value.</returns>
        private static bool IsGenericList(Type type)
        {
            // True when the type implements IList<T>, such as List<ChoiceRule>; the check looks
            // only at implemented interfaces, so a type that is itself the IList<T> interface does
            // not match.
            return type.GetInterfaces().Any(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IList<>));
        }

        /// <summary>
        /// Converts JArray to List.
        /// </summary>
        /// <param name="choiceList">The choice list to convert.</param>
        /// <returns>A list of choice blocks.</returns>
        private static List<ChoiceRule> ChoiceListConvertor(JArray choiceList)
        {
            List<ChoiceRule> choicelist = new List<ChoiceRule>();
            foreach (JToken choiceAndProp in choiceList)
            {
                // A non-object element becomes null here, and AddConditions then fails on
                // ContainsKey.
                JObject choiceDObject = choiceAndProp as JObject;
                ChoiceRule newChoice = new ChoiceRule();
                AddConditions(newChoice, choiceDObject);

                // Nested rules get only their conditions, so Next and
                // EvaluateConditionEvenWithoutUserContext stay unset.
                choicelist.Add(newChoice);
            }

            return choicelist;
        }
    }
}
