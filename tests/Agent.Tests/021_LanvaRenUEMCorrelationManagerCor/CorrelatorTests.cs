using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.CorrelationManager.Correlator;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace Agent.Tests.CorrelationManager
{
    public class CorrelatorTests
    {
        [Fact]
        public async Task Provider_KeepsCorrelatorPerAsyncFlow()
        {
            var provider = new CorrelatorProvider();
            var id = Guid.NewGuid();

            var inner = await Task.Run(async () =>
            {
                provider.Correlator = new Correlator(id);
                await Task.Yield();
                return provider.Correlator.CorrelationId;
            });

            Assert.Equal(id, inner);
            Assert.NotEqual(id, await Task.Run(() => provider.Correlator.CorrelationId));
        }

        [Fact]
        public void CorrelationId_ReadsHeaderData_OrStoresANewOne()
        {
            var id = Guid.NewGuid();
            var fromData = new Correlator(new Dictionary<string, string> { [CorrelatorConstants.CorrelationIdHeader] = id.ToString() });
            Assert.Equal(id, fromData.CorrelationId);
            Assert.Equal(id.ToString("N"), fromData.TraceId);

            var invalid = new Correlator(new Dictionary<string, string> { [CorrelatorConstants.CorrelationIdHeader] = "not-a-guid" });
            var generated = invalid.CorrelationId;
            Assert.NotEqual(Guid.Empty, generated);
            Assert.Equal(generated, invalid.CorrelationId);
            Assert.Equal(generated.ToString(), invalid.CorrelationData[CorrelatorConstants.CorrelationIdHeader]);
        }

        [Fact]
        public void ShouldThrowOnMissingCorrelationId_ReadsFlag()
        {
            IConfiguration Config(string value) => new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string> { [CorrelatorConstants.ThrowOnMissingCorrelationIdKey] = value })
                .Build();

            Assert.True(Config("true").ShouldThrowOnMissingCorrelationId());
            Assert.False(Config(null).ShouldThrowOnMissingCorrelationId());
            Assert.Throws<ArgumentNullException>(() => ((IConfiguration)null).ShouldThrowOnMissingCorrelationId());
        }
    }
}
