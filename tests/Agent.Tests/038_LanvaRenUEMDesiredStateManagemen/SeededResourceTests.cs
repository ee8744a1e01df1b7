using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using Newtonsoft.Json;
using Xunit;

namespace Agent.Tests.DesiredStateManagement
{
    public class SeededResourceTests
    {
        [Fact]
        public void AResourceWithoutIdentifierLeavesTheOtherSeededResourcesReadable()
        {
            const string response = "{\"seeded_resources\":[{\"resource_type\":\"APPS\",\"resources\":[{\"identifier\":null},{\"identifier\":\"Contoso.Notes\"}]}]}";

            var seeded = JsonConvert.DeserializeObject<Dictionary<ResourceType, List<SeededResource>>>(response, new SeededResourceJsonConverter());

            Assert.Equal("Contoso.Notes", Assert.Single(seeded[ResourceType.APPS]).Identifier);
        }
    }
}
