using System.Collections.Generic;
using LanvaRen.UEM.RulesEngine.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.RulesEngine.QueryBuilder
{
    /// <summary>
    /// Rule for query builder.
    /// </summary>
    [DataContract]
    public class Rule
    {
        /// <summary>
        /// Initializes Rule for query builder.
        /// </summary>
        public Rule()
        {
            // Child rules start empty rather than null so callers can add to them without a check.
            Rules = new List<Rule>();
        }

        /// <summary>
        /// Initializes Rule for query builder.
        /// </summary>
        /// <param name="ruleType">Rule type.</param>
        /// <param name="logicalOperator">Logical operator (AND/OR).</param>
        /// <param name="condition">Condition (Greater than, Less than etc.).</param>
        /// <param name="attribute">Attribute.</param>
        /// <param name="value">Value.</param>
        public Rule(RuleType ruleType, Operator? logicalOperator, LogicOperator? condition, string attribute, object value)
        {
            // The parameter named logicalOperator fills Operator and condition fills Condition;
            // the names are swapped relative to the property types.
            RuleType = ruleType;
            Operator = logicalOperator;
            Attribute = attribute;
            Value = value;
            Condition = condition;
            Rules = new List<Rule>();
        }

        /// <summary>
        /// Gets or sets rule type.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
        [JsonPropertyName("rule_type")]
        [DataMember(Name = "rule_type")]
        public RuleType RuleType { get; set; }

        /// <summary>
        /// Gets or sets operator.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
        [JsonPropertyName("operator")]
        [DataMember(Name = "operator")]
        public Operator? Operator { get; set; }

        /// <summary>
        /// Gets or sets condition.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
        [JsonPropertyName("condition")]
        [DataMember(Name = "condition")]
        public LogicOperator? Condition { get; set; }

        /// <summary>
        /// Gets or sets child rules.
        /// </summary>
        [JsonPropertyName("rules")]
        [DataMember(Name = "rules")]
        public IList<Rule> Rules { get; set; }

        /// <summary>
        /// Gets or sets value.
        /// </summary>
        [JsonPropertyName("value")]
        [DataMember(Name = "value")]
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets attribute.
        /// </summary>
        [JsonPropertyName("attribute")]
        [DataMember(Name = "attribute")]
        public string Attribute { get; set; }
    }
}
