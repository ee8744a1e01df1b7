using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;
using Xunit;

namespace Agent.Tests.ClientPlatformApi
{
    public class HubApiProtocolTests
    {
        public class Payload
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        private static HubMessageWrapper RoundTrip(HubMessageWrapper wrapper) =>
            HubMessageWrapper.Parser.ParseFrom(wrapper.ToByteArray());

        [Fact]
        public void PipeMessagesSurviveTheWire()
        {
            var message = new HubMessage
            {
                Id = "m1", Name = "app.install", Status = MessageStatus.Sent, Notify = NotifyType.Complete,
                Wait = true, Content = "payload".ToHubData(), CorrelationId = "c1"
            };
            message.Properties.Add("user", "u1");
            var settings = new ClientSettingsResponse
            {
                RequestId = "r1", Certs = new HubCertificate { CaCert = "ca" }, Status = ClientSettingsStatus.Success,
                Protocol = new ProtocolSettings { NamedPipes = new NamedPipesProtocolSettings { PipeName = "pipe" } }
            };

            var sent = RoundTrip(new HubMessageWrapper { Id = "w1", HubMessageMsg = message });
            var reply = RoundTrip(new HubMessageWrapper { Id = "w2", SettingsResponse = settings });

            Assert.Equal(HubMessageWrapper.ValueOneofCase.HubMessageMsg, sent.ValueCase);
            Assert.Equal(message, sent.HubMessageMsg);
            Assert.Equal("u1", sent.HubMessageMsg.Properties["user"]);
            Assert.Equal(ProtocolSettings.ValueOneofCase.NamedPipes, reply.SettingsResponse.Protocol.ValueCase);
            Assert.Equal(settings, reply.SettingsResponse);
        }

        [Fact]
        public void ContentComesBackAsItsType()
        {
            var map = new Dictionary<string, int> { ["a"] = 1, ["b"] = 2 };
            var wrapper = RoundTrip(new HubMessageWrapper
            {
                HubDataMsg = new HubData
                {
                    ListValue = new HubDataList
                    {
                        Values =
                        {
                            42.ToHubData(), new CacheSettings { Persistent = true }.ToHubData(),
                            new Payload { Name = "n", Count = 3 }.ToHubData(), map.ToHubData(), ((object)null).ToHubData()
                        }
                    }
                }
            });
            var values = wrapper.HubDataMsg.ListValue.Values;

            Assert.Equal(42, values[0].ExtractValue<int>());
            Assert.Equal("42", values[0].ExtractValue<string>());
            Assert.True(values[1].ExtractValue<CacheSettings>().Persistent);
            var payload = values[2].ExtractValue<Payload>();
            Assert.Equal(("n", 3), (payload.Name, payload.Count));
            Assert.Equal(map, values[3].ExtractValue<Dictionary<string, int>>());
            Assert.Equal("none", values[4].ExtractValue("none"));
            Assert.Equal(new[] { "x", "y" }, new List<string> { "x", "y" }.ToHubData().ExtractValue<string[]>());
        }

        [Fact]
        public void SetReplacesTheContentInPlace()
        {
            var response = new HubResponse { Status = MessageStatus.Ok, Content = "old".ToHubData() };

            response.Content.Set(new CacheSettings { Persistent = true });
            var sent = RoundTrip(new HubMessageWrapper { HubResponseMsg = response }).HubResponseMsg;
            Assert.Equal(HubData.ValueOneofCase.MessageValue, sent.Content.ValueCase);
            Assert.True(sent.Content.ExtractValue<CacheSettings>().Persistent);

            response.Content.Set(true);
            Assert.True(response.Content.ExtractValue<bool>());
            response.Content.Set(null);
            Assert.Equal(HubData.ValueOneofCase.NullValue, response.Content.ValueCase);
        }

        [Fact]
        public void CacheRecordIsHashedFromItsBytesAndRestoredFromThem()
        {
            var record = new CacheRecord { Name = "r", Data = "value".ToHubData() };
            record.PrepareRecord();
            var stored = new CacheRecord { Name = "r", DataBytes = record.DataBytes };
            stored.PrepareRecord();

            Assert.Equal(64, record.Hash.Length);
            Assert.Equal(record.Hash, stored.Hash);
            Assert.Equal("value", stored.Data.ExtractValue<string>());
            Assert.NotEqual(record.Hash, Prepared("other").Hash);
        }

        private static CacheRecord Prepared(string value)
        {
            var record = new CacheRecord { Data = value.ToHubData() };
            record.PrepareRecord();
            return record;
        }

        [Fact]
        public void GeneratedDescriptorIsTheOneTheHandKeptReflectionStates()
        {
            var original = FileDescriptorProto.Parser.ParseFrom(StatedDescriptor("003_EvviNoHubSdkClientPlatformApi/src/HubapiReflection.cs"));
            var generated = FileDescriptorProto.Parser.ParseFrom(HubapiReflection.Descriptor.SerializedData);

            Assert.Equal("EvviNo.Hub.Sdk.ClientPlatform.Api", generated.Options.CsharpNamespace);
            original.Options.CsharpNamespace = generated.Options.CsharpNamespace;
            // The .proto adds, after the stated values of some enums, the names the callers spell; everything
            // else, the stated values with their numbers and order included, must be as stated.
            foreach (var enumType in generated.EnumType)
            {
                var stated = original.EnumType.Single(e => e.Name == enumType.Name);
                while (enumType.Value.Count > stated.Value.Count)
                    enumType.Value.RemoveAt(enumType.Value.Count - 1);
                enumType.Options = stated.Options;
            }
            Assert.Equal(original, generated);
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
