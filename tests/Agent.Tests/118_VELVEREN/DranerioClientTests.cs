using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common.Rest;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.AWACMClient;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using Xunit;

namespace Agent.Tests.AwacmClient
{
    /// <summary>
    /// The DRANERIO client's handler as the program resolves it; the server's answers, the device
    /// identity, the agent settings and the agent's IPC are stand-ins.
    /// </summary>
    public class DranerioClientTests
    {
        private readonly Queue<string> answers = new Queue<string>();
        private readonly List<(string Url, string Cookie)> posts = new List<(string, string)>();
        private readonly List<IpcEntity> delegated = new List<IpcEntity>();
        private Func<IpcEntity, IpcResponse> ipc;
        private Exception settingsFailure;

        private DranerioClientHandler Handler()
        {
            return new ServiceCollection()
                .AddLogging()
                .AddSingleton(StandIn<IHelper>.Of((name, args) => throw new NotSupportedException(name)))
                .AddSingleton(StandIn<IIpcHelper>.Of((name, args) =>
                {
                    delegated.Add((IpcEntity)args[0]);
                    return Task.FromResult(ipc((IpcEntity)args[0]));
                }))
                .AddSingleton(StandIn<IUnifiedHandler>.Of((name, args) => Task.FromResult(" udid1 ")))
                .AddSingleton(StandIn<IAgentSettingBusiness>.Of((name, args) =>
                {
                    var failure = settingsFailure;
                    settingsFailure = null;
                    return failure != null ? throw failure : Task.FromResult(
                        (string)args[0] == "DRANERIOClient.ACMServer" ? new AgentSettingModel { Value = "acm.test" }
                        : (string)args[0] == "DRANERIOClient.ACMPort" ? new AgentSettingModel { Value = "2001" }
                        : null);
                }))
                .AddSingleton(StandIn<IRestClient>.Of((name, args) =>
                {
                    if (name != nameof(IRestClient.PostAsByteArrayAsync))
                    {
                        return null;
                    }

                    posts.Add(((string)args[0], ((Dictionary<string, string>)args[3])["Cookie"]));
                    return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(answers.Dequeue(), Encoding.UTF8) });
                }))
                .AddTransient<DranerioClientHandler>()
                .BuildServiceProvider()
                .GetRequiredService<DranerioClientHandler>();
        }

        private static string Messages(params string[] commands) =>
            "{\"Messages\":[" + string.Join(",", commands.Select(c => "{\"Payload\":" + c + "}")) + "]}";

        [Fact]
        public async Task Poll_HandsEachCommandOfAnAnswerOnceToTheAgent_AndStopsOnAnUnreadableAnswer()
        {
            ipc = _ => new IpcResponse();
            answers.Enqueue(Messages(
                "{\"Command\":\"DSM_SYNC\"}",
                "{\"Command\":\"SENSOR_SYNC\",\"AdditionalNotificationData\":\"s1,s2\"}",
                "{\"Command\":\"DSM_SYNC\"}",
                "{\"Command\":\"DM_SYNC\"}"));
            answers.Enqueue("not json");

            await Handler().ProcessRequestAsync();

            Assert.Equal(
                new[] { (IpcTypes.TriggerDsm, "DRANERIO"), (IpcTypes.TriggerSensorSync, "s1,s2"), (IpcTypes.TriggerDeviceSyncStarted, "DRANERIO") },
                delegated.Select(e => (e.IpcTypes, (string)e.RequestObject)).ToArray());
            var session = DranerioClientHandler.CalculateSha1Hash("UDID1<DRANERIO_SESSION_KEY>");
            Assert.Equal(2, posts.Count);
            Assert.All(posts, p => Assert.Equal(("https://acm.test:2001/dranerio?awcmsessionid=" + session, "awcmsessionid=" + session), p));
        }

        [Fact]
        public async Task Poll_GivesUpAfterThreeFailedRounds()
        {
            ipc = _ => throw new InvalidOperationException("agent not reachable");
            for (var i = 0; i < 4; i++)
            {
                answers.Enqueue(Messages("{\"Command\":\"DM_SYNC\"}"));
            }

            await Handler().ProcessRequestAsync();

            Assert.Equal(3, delegated.Count);
            Assert.Single(answers);
        }

        [Fact]
        public async Task Poll_AfterTheSettingsReadFailedOnce_TheNextPollGoesToTheServer()
        {
            settingsFailure = new InvalidOperationException("database busy");
            answers.Enqueue(Messages());
            answers.Enqueue("not json");

            await Handler().ProcessRequestAsync();

            Assert.Equal(2, posts.Count);
            Assert.StartsWith("https://acm.test:2001/dranerio?", posts[1].Url);
        }

        [Fact]
        public async Task MainsServices_ReachTheServiceThroughTheHubClient()
        {
            var provider = Program.RegisterServices(new ServiceCollection().AddLogging(), new PluginResolver()).BuildServiceProvider();

            Assert.IsType<ClientCommunicationHandler<IAWACMClient>>(provider.GetRequiredService<IHandleCommunication>());
            await provider.DisposeAsync();
        }

        /// <summary>
        /// Answers an interface's calls by member name.
        /// </summary>
        private class StandIn<T> : RealProxy
        {
            private readonly Func<string, object[], object> answer;

            private StandIn(Func<string, object[], object> answer) : base(typeof(T)) => this.answer = answer;

            public static T Of(Func<string, object[], object> answer) => (T)new StandIn<T>(answer).GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                try
                {
                    return new ReturnMessage(answer(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
                }
                catch (Exception e)
                {
                    return new ReturnMessage(e, call);
                }
            }
        }
    }
}
