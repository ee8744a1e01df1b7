using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Newtonsoft.Json;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DRANERIO;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using Xunit;

namespace Agent.Tests.AgentEntity
{
    public class ProfileParsingTests
    {
        private static readonly ParserHelper Parser = new ParserHelper(null);

        [Fact]
        public void ProvisioningXmlReadsBackIntoTheSameProfile()
        {
            var payload = new ProfilePayloadEntity
            {
                Name = "Passcode",
                ProfileUuid = Guid.NewGuid(),
                ProfileUniqueKey = "p-1",
                Version = "3",
                ProfileContext = ProfileExecutionContext.Device,
                CreatedOn = "2024-01-01",
                LoadedOnlyDeviceContext = true,
                PayloadList = new List<Dictionary<string, string>>
                {
                    new Dictionary<string, string> { ["PayloadType"] = "com.lanvaren.winrt.passcode", ["MinLength"] = "6" }
                }
            };

            var doc = Parser.GetProvisioningDoc(Parser.GetProvisioningXml(payload));

            Assert.Equal("p-1", doc.Uuid);
            Assert.Equal(ProfileExecutionContext.Device, doc.ProfileExecutionContext);
            Assert.Equal("-1", doc.UserId);
            Assert.Equal("2024-01-01", doc.CreatedOn);
            var characteristic = Assert.Single(doc.Characteristics);
            Assert.Equal("com.lanvaren.winrt.passcode", characteristic.Type);
            Assert.True(characteristic.LoadedOnlyDeviceContext);
            Assert.Equal("6", Parser.GetProfileSettings(characteristic.Payload)["MinLength"]);
        }

        [Fact]
        public void CommandWrappedDocumentParsesAndBadOnesGiveNull()
        {
            var wrapped = "<cmd><parms><wap-provisioningdoc id=\"k\" name=\"n\" ProfileContext=\"1\" UserId=\"7\">"
                + "<characteristic type=\"t\" uuid=\"u\"><parm name=\"a\" value=\"1\"/><parm name=\"a\" value=\"2\"/></characteristic>"
                + "</wap-provisioningdoc></parms></cmd>";

            var doc = Parser.GetProvisioningDoc(wrapped);

            Assert.Equal(ProfileExecutionContext.User, doc.ProfileExecutionContext);
            Assert.Equal("7", doc.UserId);
            Assert.Equal("1", Parser.GetProfileSettings(doc.Characteristics[0].Payload)["a"]);
            Assert.Null(Parser.GetProvisioningDoc("<wap-provisioningdoc/>"));
            Assert.Null(Parser.GetProvisioningDoc("not xml"));
        }

        // The removal command is dispatched by its type number to the handler of UnInstallProfile.
        [Fact]
        public void RemoveCommandCarriesTheUninstallProfileType()
        {
            var xml = XDocument.Parse(Parser.GetRemoveProvisioningXml(new ProfilePayloadEntity { ProfileUniqueKey = "p-9" }));

            Assert.Equal((int)DeviceQueueCommandType.UnInstallProfile, (int)xml.Root.Element("type"));
            Assert.Equal("p-9", (string)xml.Root.Element("parms").Element("profileUid").Attribute("value"));
        }
    }

    public class CommandAndSampleTypeTests
    {
        private static string HandlerKey(DeviceQueueCommandType type) => $"{nameof(DeviceQueueCommandType)}.{type}";

        // Command handlers are registered under the names the agent uses and found by the number
        // the server sends.
        [Fact]
        public void ServerCommandNumbersFindTheHandlersRegisteredUnderCallerNames()
        {
            Assert.Equal(HandlerKey(DeviceQueueCommandType.RestartDevice), HandlerKey((DeviceQueueCommandType)42));
            Assert.Equal(HandlerKey(DeviceQueueCommandType.BreakMDM), HandlerKey((DeviceQueueCommandType)15));
            Assert.Equal(HandlerKey(DeviceQueueCommandType.DeviceReassignment), HandlerKey(DeviceQueueCommandType.DeviceUserReassignmentCommand));
            Assert.Equal(HandlerKey(DeviceQueueCommandType.InstallProfile), HandlerKey(DeviceQueueCommandType.ProvisionProfile));
            Assert.NotEqual(HandlerKey(DeviceQueueCommandType.DisableBitlocker), HandlerKey(DeviceQueueCommandType.EnableBitlockerWithKeyRecovery));
        }

        // A sample's bucket is read from the attribute of whichever name ToString() returns.
        [Fact]
        public void EveryNameOfASampleCarriesTheSameBucket()
        {
            var buckets = typeof(SampleType).GetFields(BindingFlags.Public | BindingFlags.Static)
                .GroupBy(f => (int)f.GetValue(null))
                .Select(g => g.Select(f => f.GetCustomAttribute<SampleCategoryAttribute>()?.SampleBucket).Distinct().Count());

            Assert.All(buckets, count => Assert.Equal(1, count));
        }

        [Fact]
        public void ExecutionResultsOfOneOutcomeCompareEqual()
        {
            Assert.Equal(ExecutionStatus.Success, ExecutionStatus.COMPLETED);
            Assert.Equal(ExecutionStatus.Succeed, ExecutionStatus.COMPLETED);
            Assert.Equal(ExecutionStatus.Failure, ExecutionStatus.Failed);
            Assert.NotEqual(ExecutionStatus.Succeed, ExecutionStatus.PASS);
        }
    }

    public class MessageShapeTests
    {
        [Fact]
        public void DranerioResponsesOfBothContractsParse()
        {
            var v2 = DranerioResponseParser.Deserialize("{\"Messages\":[{\"Payload\":{\"Command\":\"DM_SYNC\"},\"ReceiveDate\":\"2024-05-01T10:00:00+00:00\"}]}");
            var v1 = DranerioResponseParser.Deserialize("{\"Messages\":[{\"Payload\":{\"Command\":\"SENSOR_SYNC\",\"AdditionalNotificationData\":\"s1\"},\"ReceiveDate\":{\"Hour\":10,\"Minute\":5,\"Second\":0,\"Nano\":0}}]}");
            var badTime = DranerioResponseParser.Deserialize("{\"Messages\":[{\"Payload\":{},\"ReceiveDate\":{\"Hour\":25,\"Minute\":0,\"Second\":0,\"Nano\":0}}]}");

            Assert.Equal("DM_SYNC", v2.Messages[0].Payload.Command);
            Assert.Equal("s1", v1.Messages[0].Payload.AdditionalNotificationData);
            Assert.Equal(new TimeSpan(10, 5, 0), v1.Messages[0].ReceiveDate.Value.TimeOfDay);
            Assert.Null(badTime.Messages[0].ReceiveDate);
            Assert.Null(DranerioResponseParser.Deserialize(" ").Messages);
            Assert.Throws<JsonSerializationException>(() => DranerioResponseParser.Deserialize("{\"Messages\":5}"));
        }

        // The user process sends the reboot answer as JSON; the service reads RebootNow.
        [Fact]
        public void RestartNowAnswerReadsAsRebootNow()
        {
            var json = JsonConvert.SerializeObject(new RebootNotificationResponse { SnoozeTime = RebootResponseType.Forced });

            Assert.Equal(RebootResponseType.RebootNow, JsonConvert.DeserializeObject<RebootNotificationResponse>(json).SnoozeTime);
        }

        [Fact]
        public void ScanTimeConvertsBetweenMinutesAndClockTime()
        {
            var time = new WindowsTimePeriodModel { ScanTimeValue = 750 };
            Assert.Equal((12, 30, WinRtTimePeriodEnum.PM, 12), (time.Hours, time.Minutes, time.Period, time.Hours24));

            time.ScanTimeValue = 0;
            Assert.Equal((12, WinRtTimePeriodEnum.AM, 0), (time.Hours, time.Period, time.Hours24));

            var afternoon = new WindowsTimePeriodModel { Hours = 3, Minutes = 15, Period = WinRtTimePeriodEnum.PM };
            Assert.Equal(915, afternoon.ScanTimeValue);
        }
    }
}
