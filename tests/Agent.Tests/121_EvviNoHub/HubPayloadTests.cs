using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using EvviNo.Hub.Audits.Workflows;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.HubApi.Common.Extensions;
using EvviNo.Hub.HubApi.Enrollment;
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

        /// <summary>Content of a pipe message: packed as Any, sent as bytes, unpacked on the other side.</summary>
        private static T OverThePipe<T>(T message) where T : IMessage<T>, new() =>
            Any.Parser.ParseFrom(Any.Pack(message).ToByteArray()).Unpack<T>();

        [Fact]
        public void EnrollmentStepReachesItsPageAndTheAnswerIsReadUnderTheAgentsNames()
        {
            var request = new EnrollmentRequest { Step = EnrollmentStep.ShowEula, CachedData = new EnrollmentData { ErrorMessage = "retry", ErrorCode = 2024 } };
            request.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.EulaText, FieldValue = "terms" });
            request.DataSelection.Add(new DataSelection { Field = EnrollmentField.Lg, Value = { "g1", "g2" }, DefaultValue = "g1" });

            var received = OverThePipe(request);
            Assert.Equal(request, received);
            Assert.Equal(EnrollmentStep.TermsAndConditionsPage.ToString(), received.Step.ToString());
            Assert.Equal("terms", received.DataField.Single(f => f.Field == EnrollmentField.TermsOfUse).FieldValue);
            Assert.Equal(new[] { "g1", "g2" }, received.DataSelection.Single(s => s.Field == EnrollmentField.GroupId).Value);

            var answer = OverThePipe(new EnrollmentResponse
            {
                Step = received.Step, Action = StepAction.Cancel,
                DataField = { new EnrollmentDataField { Field = EnrollmentField.TermsOfUseAgreed, FieldValue = "False" } }
            });
            Assert.Equal(StepAction.UserCanceled, answer.Action);
            Assert.Equal("False", answer.DataField.Single(f => f.Field == EnrollmentField.IsEulaAccepted).FieldValue);
        }

        [Fact]
        public void DeviceStatusHubServicesReadAsTheHubAppReadsThem()
        {
            bool UseHubServices(ToggleValueType sent) =>
                OverThePipe(new DeviceStatus { IsDeviceEnrolled = true, Udid = "u", HubServices = sent }).HubServices is ToggleValueType.ForceEnabled or ToggleValueType.DefaultEnabled;

            Assert.True(UseHubServices(ToggleValueType.NotReceived));
            Assert.True(UseHubServices(ToggleValueType.ContextEnabled));
            Assert.False(UseHubServices(ToggleValueType.ContextDisabled));
            var configuration = new HubConfiguration { Udid = "u", GbConfig = new HubServicesConfiguration { Ota = "ota", ServerUrl = "https://gb" } };
            Assert.Equal(configuration, OverThePipe(configuration));
        }

        [Fact]
        public void TryConvertFollowsTheCommonRules()
        {
            Assert.True("Yes".TryConvert(out bool on) && on);
            Assert.True("0".TryConvert(out bool off) && !off);
            Assert.False("maybe".TryConvert(out bool _));
            Assert.True("42".TryConvert(out int number) && number == 42);
            Assert.False("x42".TryConvert(out int _));
            Assert.True("profiles".TryConvert(out EntityResourceType type) && type == EntityResourceType.Profiles);
            Assert.False("7000".TryConvert(out EntityResourceType _));
            Assert.True(((object)null).TryConvert(out string text) && text == null);
            Assert.False(((object)null).TryConvert(out int _));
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
            Assert.Equal(original, WithoutCallersSpellings(generated, original));
        }

        /// <summary>
        /// The .proto adds, after the stated values of some enums, the names the callers spell (aliases of stated
        /// numbers, or new numbers): everything else, the stated values with their numbers and order included,
        /// must be as stated.
        /// </summary>
        private static FileDescriptorProto WithoutCallersSpellings(FileDescriptorProto generated, FileDescriptorProto original)
        {
            var stripped = generated.Clone();
            foreach (var enumType in stripped.EnumType)
            {
                var stated = original.EnumType.Single(e => e.Name == enumType.Name);
                while (enumType.Value.Count > stated.Value.Count)
                    enumType.Value.RemoveAt(enumType.Value.Count - 1);
                enumType.Options = stated.Options;
            }
            return stripped;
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
