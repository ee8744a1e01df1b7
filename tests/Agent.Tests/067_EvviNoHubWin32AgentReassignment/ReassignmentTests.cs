using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using Agent.Tests.TaskSchedulerEngine;
using EvviNo.Hub.Win32Agent.Reassignment;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.DI;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.ErrorCodeHandlers;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;
using EvviNo.Hub.Win32Agent.Reassignment.UserReassignment;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using VELVEREN.Win32.Agent.Entity;
using Xunit;

namespace Agent.Tests.Reassignment
{
    public class ReassignmentTests
    {
        [Fact]
        public async Task ReassignmentRefusedByServer_IsHandledByTheErrorCodesHandler()
        {
            var resilience = new ResilienceRecorder();
            var provider = new ServiceCollection()
                .AddLogging()
                .AddDeviceReassignmentBusinessToCollection()
                .AddSingleton<IReassignmentResilienceHandler>(resilience)
                .BuildServiceProvider();
            var factory = provider.GetRequiredService<IErrorCodeHandlerFactory>();

            var paused = JsonConvert.DeserializeObject<ApiErrorResponse>(@"{""errorCode"":8185,""message"":""paused""}");
            var published = await factory.GetHandler(paused.GetErrorCode())
                .HandleErrorCodeAsync(new ReassignmentData { ErrorCode = paused.GetErrorCode(), ErrorMessage = paused.Message });

            Assert.Equal(8185, published.ErrorCode);
            Assert.Equal(1, resilience.Cancelled);

            var other = await factory.GetHandler((UemApiErrorCodes)4711)
                .HandleErrorCodeAsync(new ReassignmentData { ErrorCode = (UemApiErrorCodes)4711, ErrorMessage = "refused" });
            Assert.Equal((4711, "refused"), (other.ErrorCode, other.EventMessageToPublish));
            Assert.IsType<NoErrHandler>(factory.GetHandler(null));
        }

        [Theory]
        [InlineData("upn", false, UserAttribute.Upn, UserAttribute.Credentials)]
        [InlineData("upn", true, UserAttribute.Upn, UserAttribute.AccessAuth)]
        [InlineData(null, false, UserAttribute.ObjectGuid, UserAttribute.Credentials)]
        [InlineData("Credentials", true, UserAttribute.Credentials, UserAttribute.None)]
        public async Task FallbackAttribute_FollowsTheStoredAttributeAndVidm(string stored, bool vidm, UserAttribute attribute, UserAttribute fallback)
        {
            var settings = new Settings();
            if (stored != null)
            {
                await settings.SaveAgentSettingAsync(new AgentSettingModel { Key = "DomainUserUniqueAttribute", Value = stored });
            }

            await settings.SaveAgentSettingAsync(new AgentSettingModel { Key = "IsVidmConfigured", Value = vidm ? "true" : "false" });
            var context = new ReassignmentContext();

            var result = await PreCheck("PopulateFallbackAttribute", settings).RunAsync(context, CancellationToken.None);

            Assert.True(result.IsSuccess);
            Assert.Equal((attribute, fallback), (context.Attribute, context.FallbackAttribute));
        }

        [Theory]
        [InlineData(Trigger.NetworkChange, false)]
        [InlineData(Trigger.HmacSync, false)]
        [InlineData(Trigger.UserLogon, true)]
        public async Task Fallback_IsUsedOnlyForUserDrivenTriggers(Trigger trigger, bool useFallback)
        {
            var context = new ReassignmentContext { Trigger = trigger };

            await PreCheck("PopulateUseFallbackAttribute", new Settings()).RunAsync(context, CancellationToken.None);

            Assert.Equal(useFallback, context.UseFallbackAttribute);
        }

        [Fact]
        public async Task TheReassignmentMonitor_StartsOnTheEnrolledStartupItsStartupIsLoadedFor()
        {
            var calls = new List<string>();
            using (var start = new EnrolledStart { AgentBehaviour = AgentBehaviourType.Windows10 })
            {
                // A device staged to the device, its user not yet identified.
                var handler = EnrolledStart.Build<ReassignmentHandler>((name, args) =>
                {
                    calls.Add(name);
                    return name == "GetStagingModeAsync" ? (object)EnrollmentStagingMode.Device : null;
                });
                new ReassignmentHandlerStartup(handler, start);

                await start.Raise(EnrolledStart.FromTheEnrolledStartup);
            }

            // The monitor's first look for a reassignment job.
            Assert.Equal(1, calls.Count(c => c == "GetAllJobFromEventManger"));
        }

        [Fact]
        public async Task AFailedCleanUp_LeavesTheNextReassignmentFreeToRun()
        {
            // The network check fails, and saving the first attempt's time stamp fails in the clean-up.
            var manager = EnrolledStart.Build<UserReassignmentManager>((name, args) =>
                name == "EvaluateExecutionOfReassignmentAsync" ? (object)EvaluateReassignmentStatus.APINotAvailable
                : name == "SaveAgentSettingAsync" ? throw new InvalidOperationException("database is locked")
                : null);

            await Assert.ThrowsAsync<InvalidOperationException>(() => manager.ReassignDeviceToCurrentUserAsync());

            var next = manager.ReassignDeviceToCurrentUserAsync();
            Assert.Same(next, await Task.WhenAny(next, Task.Delay(TimeSpan.FromSeconds(10))));
            await Assert.ThrowsAsync<InvalidOperationException>(() => next);
        }

        /// <summary>A pre-check as the part registers it, built with the given agent settings.</summary>
        private static IPreReassignmentCheck PreCheck(string name, IAgentSettingBusiness settings)
        {
            var services = new ServiceCollection().AddLogging().AddDeviceReassignmentBusinessToCollection().AddSingleton(settings);
            var type = services.Single(d => d.ServiceType == typeof(IPreReassignmentCheck) && d.ImplementationType?.Name == name).ImplementationType;
            return (IPreReassignmentCheck)ActivatorUtilities.CreateInstance(services.BuildServiceProvider(), type);
        }

        private sealed class ResilienceRecorder : IReassignmentResilienceHandler
        {
            public int Cancelled { get; private set; }

            public event Action OnComplete;

            public Task StartReassignmentAttemptsAsync(Trigger trigger, CancellationToken token) => Task.CompletedTask;

            public void CancelReassignmentAttempts() => Cancelled++;

            public void HandleReassignmentComplete() => OnComplete?.Invoke();
        }

        private sealed class Settings : IAgentSettingBusiness
        {
            private readonly Dictionary<string, string> settings = new Dictionary<string, string>();

            public Task<bool> DeleteAgentSettingAsync(string key) => Task.FromResult(settings.Remove(key));

            public Task<bool> DeleteAgentSettingsAsync(IList<string> settingkeys) => Task.FromResult(settingkeys.All(settings.Remove));

            public Task<AgentSettingModel[]> GetAllSettingsAsync() => Task.FromResult(settings.Select(s => new AgentSettingModel { Key = s.Key, Value = s.Value }).ToArray());

            public Task<AgentSettingModel> GetSettingsAsync(string key)
                => Task.FromResult(settings.TryGetValue(key, out var value) ? new AgentSettingModel { Key = key, Value = value } : null);

            public Task<Dictionary<string, string>> GetSettingsAsync(string[] keys) => Task.FromResult(keys.Where(settings.ContainsKey).ToDictionary(k => k, k => settings[k]));

            public Task<bool> SaveAgentSettingAsync(AgentSettingModel agentSetting)
            {
                settings[agentSetting.Key] = agentSetting.Value;
                return Task.FromResult(true);
            }

            public Task<bool> SaveAgentSettingAsync(IList<AgentSettingModel> agentSettings) => Task.FromResult(agentSettings.All(s => SaveAgentSettingAsync(s).Result));
        }
    }
}
