using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using Core.Provider;
using Xunit;

namespace Agent.Tests.AgentCore
{
    public class AgentSettingsTests
    {
        private readonly SettingsStore store = new SettingsStore();

        [Fact]
        public async Task TypedReadsFallBackOnlyWhenAbsentOrUnparsable()
        {
            store.Items["flag"] = new AgentSettingModel { Key = "flag", Value = "no" };
            store.Items["count"] = new AgentSettingModel { Key = "count", Value = "abc" };

            Assert.False(await store.GetSettingAsync("flag", true));
            Assert.True(await store.GetSettingAsync("missing", true));
            Assert.Equal(5, await store.GetSettingAsync("count", 5));
            Assert.Equal("d", await store.GetSettingAsync("missing", "d"));
        }

        [Fact]
        public async Task SetSettingStoresTheTextFormAndReadsBack()
        {
            Assert.True(await store.SetSettingAsync("flag", true));
            await store.SetSettingAsync("count", 42);

            Assert.Equal("True", store.Items["flag"].Value);
            Assert.True(await store.TryGetBoolSettingAsync("flag"));
            Assert.Null(await store.TryGetBoolSettingAsync("missing"));
            Assert.Equal(42, await store.GetSettingAsync("count", 0));
        }

        [Fact]
        public async Task FeatureFlagsMatchWithCaseButSignedTypesWithout()
        {
            store.Items["EnabledFeatureFlags"] = new AgentSettingModel { Value = "LogUpload,Dem" };
            store.Items["SignedResourceTypes"] = new AgentSettingModel { Value = "Script,Baseline" };

            Assert.True(await store.IsServerFeatureEnabledAsync("LogUpload"));
            Assert.False(await store.IsServerFeatureEnabledAsync("logupload"));
            Assert.True(await store.IsValidSignedResourceTypeAsync("BASELINE"));
            Assert.False(await store.IsValidSignedResourceTypeAsync("Profile"));
        }

        private sealed class SettingsStore : IAgentSettingsProvider
        {
            public readonly Dictionary<string, AgentSettingModel> Items = new Dictionary<string, AgentSettingModel>();

            public Task<AgentSettingModel> GetSettingsAsync(string key) =>
                Task.FromResult(Items.TryGetValue(key, out var setting) ? setting : null);

            public Task<bool> SaveAgentSettingAsync(AgentSettingModel agentSetting)
            {
                Items[agentSetting.Key] = agentSetting;
                return Task.FromResult(true);
            }

            public Task<bool> DeleteAgentSettingAsync(string key) => throw new NotSupportedException();
            public Task<bool> DeleteAgentSettingsAsync(IList<string> settingkeys) => throw new NotSupportedException();
            public Task<AgentSettingModel[]> GetAllSettingsAsync() => throw new NotSupportedException();
            public Task<Dictionary<string, string>> GetSettingsAsync(string[] keys) => throw new NotSupportedException();
            public Task<bool> SaveAgentSettingAsync(IList<AgentSettingModel> agentSettings) => throw new NotSupportedException();
        }
    }
}
