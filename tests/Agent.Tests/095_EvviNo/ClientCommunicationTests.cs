using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
using Google.Protobuf;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.ClientCommunication
{
    public class ClientCommunicationTests
    {
        /// <summary>Agent settings kept in memory, as the settings store holds them.</summary>
        private sealed class Settings : IAgentSettingBusiness
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();

            public Task<AgentSettingModel> GetSettingsAsync(string key) =>
                Task.FromResult(Values.TryGetValue(key, out var value) ? new AgentSettingModel { Key = key, Value = value } : null);

            public Task<bool> SaveAgentSettingAsync(IList<AgentSettingModel> agentSettings)
            {
                foreach (var setting in agentSettings)
                {
                    Values[setting.Key] = setting.Value;
                }

                return Task.FromResult(true);
            }

            public Task<bool> SaveAgentSettingAsync(AgentSettingModel agentSetting) => SaveAgentSettingAsync(new[] { agentSetting });
            public Task<bool> DeleteAgentSettingAsync(string key) => Task.FromResult(Values.Remove(key));
            public Task<bool> DeleteAgentSettingsAsync(IList<string> settingkeys) => Task.FromResult(settingkeys.All(Values.Remove));
            public Task<AgentSettingModel[]> GetAllSettingsAsync() => Task.FromResult(Values.Select(v => new AgentSettingModel { Key = v.Key, Value = v.Value }).ToArray());
            public Task<Dictionary<string, string>> GetSettingsAsync(string[] keys) => Task.FromResult(keys.Where(Values.ContainsKey).ToDictionary(k => k, k => Values[k]));
        }

        private static EnrollmentResponse Response(params (EnrollmentField Field, string Value)[] fields)
        {
            var response = new EnrollmentResponse();
            response.DataField.AddRange(fields.Select(f => new EnrollmentDataField { Field = f.Field, FieldValue = f.Value }));
            return response;
        }

        [Fact]
        public async Task HubCertificateIsReadFromTheSettingOfItsLocation()
        {
            var settings = new Settings();
            var certificate = new HubCertificate { CaCert = "ca", ClientCert = "cert", ClientKey = "key" };
            settings.Values["HubClientCert.Agent"] = Convert.ToBase64String(certificate.ToByteArray());
            var prerequisites = new ClientCommunicationPrerequisites(settings, NullLogger<ClientCommunicationPrerequisites>.Instance);

            Assert.Equal(certificate, await prerequisites.GetHubCertificateAsync("Agent"));
            Assert.Null(await prerequisites.GetHubCertificateAsync("Other"));
        }

        [Fact]
        public void EnrollmentLogMasksSecretsButShowsWhetherTheyWereGiven()
        {
            var text = Response((EnrollmentField.EnrollmentPassword, "secret"), (EnrollmentField.AuthToken, string.Empty),
                (EnrollmentField.AgentProxyHost, "proxy.local")).FormatEnrollmentResponse();

            Assert.DoesNotContain("secret", text);
            Assert.Contains(EnrollmentField.EnrollmentPassword + " - **** ", text);
            Assert.Contains(EnrollmentField.AuthToken + " -  ", text);
            Assert.Contains("proxy.local", text);
        }

        [Fact]
        public async Task ManualProxyIsSavedAndCredentialsClearedWithoutAuth()
        {
            var settings = new Settings { Values = { ["ProxyUsername"] = "old", ["ProxyPassword"] = "old" } };

            await Response((EnrollmentField.AgentNetwork, "Manual"), (EnrollmentField.AgentProxyHost, "proxy.local"),
                (EnrollmentField.AgentProxyPort, "8080"), (EnrollmentField.AgentProxyRequireAuth, "false"),
                (EnrollmentField.AgentProxyUsername, "user")).SaveProxySettingsAsync(settings);

            Assert.Equal("false", settings.Values["AutoDetectProxy"]);
            Assert.Equal("proxy.local", settings.Values["ProxyServerAddress"]);
            Assert.Equal("8080", settings.Values["ProxyPort"]);
            Assert.Equal(string.Empty, settings.Values["ProxyUsername"]);
            Assert.Equal(string.Empty, settings.Values["ProxyPassword"]);
        }

        [Fact]
        public async Task AnyOtherProxyModeTurnsOnAutoDetectAndMissingAuthFlagSavesNothing()
        {
            var settings = new Settings();
            await Response((EnrollmentField.AgentNetwork, "auto"), (EnrollmentField.AgentProxyHost, "proxy.local")).SaveProxySettingsAsync(settings);
            Assert.Equal("true", settings.Values["AutoDetectProxy"]);
            Assert.Equal(string.Empty, settings.Values["ProxyServerAddress"]);

            var manual = new Settings();
            await Response((EnrollmentField.AgentNetwork, "manual"), (EnrollmentField.AgentProxyHost, "proxy.local")).SaveProxySettingsAsync(manual);
            Assert.Empty(manual.Values);
        }
    }
}
