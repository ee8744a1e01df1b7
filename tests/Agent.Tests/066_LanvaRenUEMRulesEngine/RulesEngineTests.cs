using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using LanvaRen.UEM.RulesEngine;
using LanvaRen.UEM.RulesEngine.Enums;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;
using LanvaRen.UEM.RulesEngine.QueryBuilder;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Agent.Tests.RulesEngine
{
    public class RulesEngineTests
    {
        private sealed class Key : IRuleIdentifier
        {
            public override string ToString() => "rule";
        }

        private const string Failed = "event_ns.snapshot_failed.";

        private static readonly JToken Device = JToken.Parse(@"{ ""device"": {
            ""name"": ""LAPTOP-42"", ""ram"": 16, ""cpu_load"": 0.75, ""encrypted"": true,
            ""uuid"": ""5b3c1f0e-2a4d-4c8e-9f10-1234567890ab"", ""os_version"": ""10.0.19045"",
            ""enrolled_on"": ""2024-01-05T10:30:00+00:00"", ""ip"": ""10.0.0.7"", ""tags"": [""finance"", ""emea""],
            ""disks"": [{ ""size"": 256 }, { ""size"": 512 }] } }");

        private static Result<CompiledRule<Key, Func<JToken, IDictionary<string, object>, IEvaluationDebugLogger, bool>>> Compile(
            IRulesEngine<Func<JToken, IDictionary<string, object>, IEvaluationDebugLogger, bool>, JToken, bool> engine, string expression)
            => engine.Compile(new Rule<Key> { Key = new Key(), Expression = expression });

        [Theory]
        [InlineData(RulesEngineFactory.EngineType.Linq)]
        [InlineData(RulesEngineFactory.EngineType.ExpressionTree)]
        public void Rule_expressions_evaluate_against_an_entity(RulesEngineFactory.EngineType engineType)
        {
            var engine = RulesEngineFactory.GetRulesEngine<JToken>(engineType);
            var expected = new Dictionary<string, bool>
            {
                ["device.ram >= 8"] = true,
                ["device.ram < 8"] = false,
                ["device.cpu_load > 0.8"] = false,
                ["device.name == \"LAPTOP-42\""] = true,
                ["device.encrypted == false"] = false,
                ["device.uuid == 5b3c1f0e-2a4d-4c8e-9f10-1234567890ab"] = true,
                ["device.os_version > 10.0.19041"] = true,
                ["device.os_version >= 10.0.19046"] = false,
                ["device.enrolled_on < 2024-01-05T09:00:00+00:00"] = false,
                ["device.ip == `10.0.0.7`"] = true,
                ["device.name LIKE \"lap%-4_\""] = false,
                ["device.name LIKE \"LAP%-4_\""] = true,
                ["device.name NOT LIKE \"DESK%\""] = true,
                ["device.name IN [\"DESK-1\", \"laptop-42\"]"] = true,
                ["device.ram NOT IN [4, 8, 16]"] = false,
                ["device.tags CONTAINS [\"finance\", \"apac\"]"] = false,
                ["device.tags INTERSECTS [\"apac\", \"emea\"]"] = true,
                ["NOT NULL (device.name)"] = true,
                ["device.ram < 8 or device.encrypted == true"] = true,
                ["device.ram == 16 OR device.ram == 8 AND device.encrypted == false"] = true,
                ["(device.ram == 16 OR device.ram == 8) AND device.encrypted == false"] = false,
                ["device.ram >= 8 AND !(device.name == \"DESK-1\")"] = true,
                ["device.disks ANY (size > 300)"] = true,
                ["device.disks ALL (size > 300)"] = false,
            };

            foreach (var rule in expected)
            {
                var compiled = Compile(engine, rule.Key);
                Assert.True(compiled.Success, rule.Key + ": " + compiled.Error);
                Assert.True(rule.Value == engine.Evaluate(Device, compiled.Value).Value, rule.Key);
            }
        }

        [Fact]
        public void Expression_outside_the_grammar_fails_to_compile()
        {
            Assert.True(Compile(RulesEngineFactory.GetRulesEngine<JToken>(), "device.ram ==").Failure);

            // The expression-tree engine collects the parser's errors and reports them.
            var compiled = Compile(RulesEngineFactory.GetRulesEngine<JToken>(RulesEngineFactory.EngineType.ExpressionTree), "device.name LIKE 5");
            Assert.True(compiled.Failure);
            Assert.StartsWith("1:17 ", compiled.Error);
        }

        [Fact]
        public void The_linq_engine_refuses_an_expression_with_a_syntax_error()
        {
            // A mistyped AND: the parser recovers to "device.ram >= 8", which is true here.
            var compiled = Compile(RulesEngineFactory.GetRulesEngine<JToken>(RulesEngineFactory.EngineType.Linq), "device.ram >= 8 AN device.encrypted == false");

            Assert.True(compiled.Failure);
            Assert.StartsWith("1:16 ", compiled.Error);
        }

        [Theory]
        [InlineData(RulesEngineFactory.EngineType.Linq)]
        [InlineData(RulesEngineFactory.EngineType.ExpressionTree)]
        public void Decimal_literals_keep_their_value_where_the_culture_writes_a_decimal_comma(RulesEngineFactory.EngineType engineType)
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var engine = RulesEngineFactory.GetRulesEngine<JToken>(engineType);
                var compiled = Compile(engine, "device.cpu_load > 0.5");

                Assert.True(compiled.Success, compiled.Error);
                Assert.True(engine.Evaluate(Device, compiled.Value).Value);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void A_path_through_a_value_that_is_no_object_finds_nothing()
        {
            const string rule = "device.name.first == \"LAPTOP\"";
            var elementEngine = RulesEngineFactory.GetRulesEngine<JsonElement>();
            var nodeEngine = RulesEngineFactory.GetRulesEngine<JsonNode>();

            Assert.False(elementEngine.Evaluate(JsonDocument.Parse(Device.ToString()).RootElement, elementEngine.Compile(new Rule<Key> { Key = new Key(), Expression = rule }).Value).Value);
            Assert.False(nodeEngine.Evaluate(JsonNode.Parse(Device.ToString()), nodeEngine.Compile(new Rule<Key> { Key = new Key(), Expression = rule }).Value).Value);
        }

        [Fact]
        public void Query_builder_writes_a_rule_the_engine_compiles()
        {
            var query = QueryBuilderFactory.GetRuleEngineQueryBuilder<JToken>()
                .Scoped(q => q.By(Failed + "error_code", Operator.Greater_Than, 5L, LogicOperator.OR)
                              .By(Failed + "error_code", Operator.In, new[] { 1L, 2L }), LogicOperator.AND)
                .Negate(q => q.By(Failed + "failure_message", Operator.Like, "disk%"), LogicOperator.AND)
                .By(Failed + "schema_names", Operator.Contains, "device")
                .Build();

            Assert.Equal(
                "(event_ns.snapshot_failed.error_code > 5 OR event_ns.snapshot_failed.error_code IN [1,2]) AND " +
                "!(event_ns.snapshot_failed.failure_message LIKE \"disk%\") AND event_ns.snapshot_failed.schema_names CONTAINS [\"device\"]",
                query);
            Assert.True(Compile(RulesEngineFactory.GetRulesEngine<JToken>(), query).Success);
        }

        [Fact]
        public void Query_builder_joins_a_not_null_rule_to_the_next_with_its_connector()
        {
            var query = QueryBuilderFactory.GetRuleEngineQueryBuilder<JToken>()
                .By("device_ns.p2p_branch_cache.bytes_from_cache", Operator.Not_Null, LogicOperator.AND)
                .By("device_ns.p2p_branch_cache.bytes_from_server", Operator.Greater_Than, 1L)
                .Build();

            Assert.Equal("NOT NULL (device_ns.p2p_branch_cache.bytes_from_cache) AND device_ns.p2p_branch_cache.bytes_from_server > 1", query);
            Assert.True(Compile(RulesEngineFactory.GetRulesEngine<JToken>(), query).Success);
        }

        [Fact]
        public void Query_builder_writes_a_date_given_as_text_as_a_timestamp()
        {
            var query = QueryBuilderFactory.GetRuleEngineQueryBuilder<JToken>()
                .By("device_ns.activity.last_checkin_at", Operator.Greater_Than, "2024-01-05T10:30:00+02:00")
                .Build();

            Assert.Equal("device_ns.activity.last_checkin_at > 2024-01-05T10:30:00+02:00", query);
            Assert.True(Compile(RulesEngineFactory.GetRulesEngine<JToken>(), query).Success);
        }

        [Fact]
        public void Query_builder_rejects_what_the_schema_or_grammar_forbids()
        {
            var builder = QueryBuilderFactory.GetRuleEngineQueryBuilder<JToken>();

            Assert.Equal(QueryBuilderErrorCode.ATTRIBUTE_NOT_FOUND_IN_SCHEMA_REGISTRY,
                Assert.Throws<QueryBuilderException>(() => builder.By(Failed + "missing", Operator.Equals, 5L)).ErrorCode);
            Assert.Equal(QueryBuilderErrorCode.VALUE_TYPE_NOT_FOUND_IN_SCHEMA_REGISTRY,
                Assert.Throws<QueryBuilderException>(() => builder.By(Failed + "error_code", Operator.Equals, "five")).ErrorCode);
            Assert.Equal(QueryBuilderErrorCode.OPERATOR_CANNOT_BE_USED,
                Assert.Throws<QueryBuilderException>(() => builder.By(Failed + "error_code", Operator.Like, 5L)).ErrorCode);
            Assert.Equal(QueryBuilderErrorCode.QUERY_ENDS_WITH_LOGICAL_OPERATOR,
                Assert.Throws<QueryBuilderException>(() => builder.By(Failed + "error_code", Operator.Equals, 5L, LogicOperator.AND).Build()).ErrorCode);
        }
    }
}
