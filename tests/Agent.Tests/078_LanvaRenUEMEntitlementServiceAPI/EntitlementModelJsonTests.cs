using System;
using System.Collections.Generic;
using LanvaRen.UEM.EntitlementService.APIClient.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Agent.Tests.LanvaRenUEMEntitlementServiceAPI
{
    public class EntitlementModelJsonTests
    {
        private const string Entitlement = @"{""assignment_status"":""ASSIGNED"",""entitlement_status"":""ENTITLED"",
            ""uuid"":""0b5c7d2e-1111-4222-8333-444455556666"",""sub_resources"":[{""uuid"":""aa"",""kind"":""X""}],""properties"":{""k"":""v""}}";

        [Fact]
        public void EntitlementV1Model_ReadsSnakeCaseAndKeepsNestedObjectsAsSent()
        {
            var model = JsonConvert.DeserializeObject<EntitlementV1Model>(Entitlement);

            Assert.Equal(Guid.Parse("0b5c7d2e-1111-4222-8333-444455556666"), model.Uuid);
            Assert.Equal("ENTITLED", model.EntitlementStatus);
            Assert.Equal("v", model.Properties["k"]);

            var written = JObject.Parse(model.ToJson());
            Assert.Equal("ASSIGNED", (string)written["assignment_status"]);
            Assert.True(JToken.DeepEquals(JArray.Parse(@"[{""uuid"":""aa"",""kind"":""X""}]"), written["sub_resources"]));
        }

        [Fact]
        public void Models_CompareByValue_DownToNestedObjects()
        {
            var first = JsonConvert.DeserializeObject<EntitlementV1Model>(Entitlement);
            var second = JsonConvert.DeserializeObject<EntitlementV1Model>(Entitlement);
            Assert.Equal(first, second);

            second.SubResources[0].AdditionalProperties["kind"] = "Y";
            Assert.NotEqual(first, second);

            var resource = JsonConvert.DeserializeObject<ResourceV1Model>(@"{""uuid"":""aa"",""kind"":""Y""}");
            Assert.Equal(second.SubResources[0].GetHashCode(), resource.GetHashCode());
            Assert.NotEqual<object>(second.SubResources[0], resource);
        }

        [Fact]
        public void EqualModels_HashAlike()
        {
            var first = JsonConvert.DeserializeObject<EntitlementV1Model>(Entitlement);
            var second = JsonConvert.DeserializeObject<EntitlementV1Model>(Entitlement);

            Assert.Single(new HashSet<EntitlementV1Model> { first, second });
        }

        [Fact]
        public void RuleDefinition_RequiresTypeResourceAndConflictResolution()
        {
            const string json = @"{""rule_uuid"":""0b5c7d2e-1111-4222-8333-444455556666"",""type"":""SIMPLE"",
                ""resource"":{""resource_uuid"":""r""},""conflict_resolution"":{""priority"":1}}";
            var rule = JsonConvert.DeserializeObject<EntitlementRuleDefinitionResponseV1Model>(json);
            Assert.Equal("SIMPLE", rule.Type);
            Assert.Equal(1, (int)rule.ConflictResolution.AdditionalProperties["priority"]);

            Assert.Throws<ArgumentNullException>(() =>
                new EntitlementRuleDefinitionResponseV1Model(type: "SIMPLE", resource: rule.Resource));
        }
    }
}
