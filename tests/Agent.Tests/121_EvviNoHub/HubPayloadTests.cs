using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using EvviNo.Hub.Audits.Workflows;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Shared;
using Xunit;

namespace Agent.Tests.HubPayloads
{
    public class HubPayloadTests
    {
        private static T RoundTrip<T>(T message) where T : IMessage<T>, new() =>
            new MessageParser<T>(() => new T()).ParseFrom(message.ToByteArray());

        [Fact]
        public void ClientApiPayloadsSurviveTheWire()
        {
            var token = new ValidateTokenPayload
            {
                Token = "t", ResourceType = EntityResourceType.Profiles, TokenValidStatus = TokenValidStatus.TokenErrorExpired
            };
            token.ClaimInfo.Add("sub", "u1");
            var account = new AccountDetailData
            {
                UserData = new UserData { UserId = 7, Email = "a@b" },
                SupportData = new AccountDetailData.Types.SupportData { SupportPhone = "1" }
            };
            var enrolled = new PostEnrollmentData { AppsCount = 2, DsmEnabled = true };
            enrolled.EntityData.Add(new EntityData { EntityId = "e", ActionStatus = EntityActionStatus.Failed });

            Assert.Equal(token, RoundTrip(token));
            Assert.Equal("u1", RoundTrip(token).ClaimInfo["sub"]);
            Assert.Equal(account, RoundTrip(account));
            Assert.Equal(enrolled, RoundTrip(enrolled));
        }

        [Fact]
        public void AppDeploymentAndAuditMessagesSurviveTheWire()
        {
            var operation = new DeploymentOperation
            {
                OperationId = "op", Action = OperationType.Install, State = OperationStateType.Running,
                Status = new DeploymentStatus { DeploymentState = DeploymentStateType.Queued, Download = DownloadState.PendingNetwork }
            };
            var workflow = new HubAudit { EventId = "ev", EventSource = EventSource.EvtWf, WorkflowStatus = new WorkflowStatus { WorkflowUuid = "wf", WorkflowStepsCount = 3 } };
            var step = new HubAudit { EventId = "ev", WorkflowStepStatus = new WorkflowStepStatus { StepUuid = "st", StepStatus = "done" } };

            var parsed = RoundTrip(operation);
            Assert.Equal(operation, parsed);
            Assert.Equal(DeploymentStatus.LastStateOneofCase.Download, parsed.Status.LastStateCase);
            Assert.Equal(workflow, RoundTrip(workflow));
            Assert.Equal(HubAudit.EventDataOneofCase.WorkflowStepStatus, RoundTrip(step).EventDataCase);
            Assert.Equal(step, RoundTrip(step));
        }

        [Theory]
        [InlineData("121_EvviNoHub/src/HubApi/HubClientApiPayloads.cs", "EvviNo.Hub.HubApi")]
        [InlineData("121_EvviNoHub/src/HubApi/Apps/HubAppsReflection.cs", "EvviNo.Hub.HubApi.Apps")]
        public void GeneratedDescriptorIsTheOneTheHandKeptReflectionStates(string file, string csharpNamespace)
        {
            var generatedFile = csharpNamespace.EndsWith("Apps") ? HubAppsReflection.Descriptor : HubClientApiPayloadsReflection.Descriptor;
            var original = FileDescriptorProto.Parser.ParseFrom(StatedDescriptor(file));
            var generated = FileDescriptorProto.Parser.ParseFrom(generatedFile.SerializedData);

            Assert.Equal(csharpNamespace, generated.Options.CsharpNamespace);
            original.Options.CsharpNamespace = generated.Options.CsharpNamespace;
            Assert.Equal(original, generated);
        }

        [Fact]
        public void LogFoldersKeepTheOldNamesMachineWideAndTheNewOnesPerUser()
        {
            Assert.EndsWith(Path.Combine("LanvaRen", "UnifiedAgent", "Logs"), CommonConstantsBase.DefaultLogsPath);
            Assert.EndsWith(Path.Combine("EvviNo", "IntelligentHub", "Logs"), CommonConstantsBase.DefaultUserLogsPath);
        }

        /// <summary>Decodes the descriptor bytes written in a hand-kept reflection file of the tree.</summary>
        private static byte[] StatedDescriptor(string file, [CallerFilePath] string here = "")
        {
            var root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", ".."));
            var text = File.ReadAllText(Path.Combine(root, file));
            var concat = Regex.Match(text, @"string\.Concat\((.*?)\)\);", RegexOptions.Singleline).Groups[1].Value;
            return Convert.FromBase64String(string.Concat(Regex.Matches(concat, "\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value)));
        }
    }
}
