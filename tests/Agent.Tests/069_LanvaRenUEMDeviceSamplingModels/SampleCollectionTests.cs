using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanvaRen.UEM.DeviceSampling.Models;
using LanvaRen.UEM.DeviceSampling.Models.V2;
using LanvaRen.UEM.DeviceSampling.Models.V2.GooglePubSubSample;
using LanvaRen.UEM.DeviceSampling.Models.V2.SystemUpdates;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Xunit;

namespace Agent.Tests.DeviceSamplingModels
{
    public class SampleCollectionSerializationTests
    {
        // The settings the agent's senders use.
        private static readonly JsonSerializerSettings SnakeCase = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() }
        };

        [Fact]
        public void InterrogatorCollection_IsWrittenAsTheSnakeCasePayloadTheGatewayReads()
        {
            var profileUuid = Guid.NewGuid();
            var collection = new InterrogatorCollection { DeviceType = "WIN_RT" };
            collection.Add(new ProfileListSample { DeviceProfileUUID = profileUuid, ProfileVersion = 3, PayloadVersion = 3, IsManaged = true });
            collection.Add(new PowerSample { ACLineStatus = 1, BatteryLifePercent = 80 });
            collection.Add(new SystemUpdateSample
            {
                SystemUpdateEntries = new List<SystemUpdateEntry> { new SystemUpdateEntry { UpdateIdentifier = Guid.NewGuid(), ArticleId = "KB5034441", Status = "Installed" } }
            });

            var json = JObject.Parse(JsonConvert.SerializeObject(collection, SnakeCase));

            Assert.Equal("WIN_RT", (string)json["device_type"]);
            var profile = json["profile_list_samples"].Single();
            Assert.Equal(profileUuid, (Guid)profile["device_profile_uuid"]);
            Assert.Equal(3, (int)profile["profile_version"]);
            Assert.Equal(1, (int)json["power_samples"].Single()["ac_line_status"]);
            // A Windows update never sets the Apple status, which is then written as its zero member.
            Assert.Equal("UNKNOWN", (string)json["system_update_samples"].Single()["system_update_entries"].Single()["apple_status"]);
            // Kinds with no samples are left out of the payload.
            Assert.Null(json["system_samples"]);
        }

        [Fact]
        public void InterrogatorCollection_EnumeratesTheSamplesOfEachType()
        {
            var power = new PowerSample { ACLineStatus = 1 };
            var collection = new InterrogatorCollection { DeviceType = "WIN_RT" };
            collection.Add(power);

            Assert.Same(power, collection.Single().Single());
        }
    }

    public class SampleCollectionValidationTests
    {
        private static DiskEncryptionV3Sample EncryptedDisk(DellDdpeStatus ddpeStatus) => new DiskEncryptionV3Sample
        {
            SystemDriveEncrypted = true,
            EncryptionStatus = BitlockerStatus.Encrypted,
            EncryptionMethod = EncryptionMethod.XtsAes128,
            BitlockerDriveDetails = new List<BitlockerDriveDetail>
            {
                new BitlockerDriveDetail { DriveLetter = "C:", ConversionStatus = ConversionStatus.FullyEncrypted, EncryptionMethod = EncryptionMethod.XtsAes128, DellDdpeStatus = ddpeStatus }
            }
        };

        [Fact]
        public void TryValidate_AcceptsAWellFormedSample()
        {
            var collection = new SampleCollection { DeviceType = "WIN_RT", DiskEncryptionV3Samples = new List<DiskEncryptionV3Sample> { EncryptedDisk(DellDdpeStatus.Na) } };

            var (isValid, _, errors) = collection.TryValidate();

            Assert.True(isValid);
            Assert.Null(errors);
        }

        [Fact]
        public void TryValidate_GroupsAnUndefinedEnumValueUnderItsSampleName()
        {
            var collection = new SampleCollection { DeviceType = "WIN_RT", DiskEncryptionV3Samples = new List<DiskEncryptionV3Sample> { EncryptedDisk((DellDdpeStatus)9) } };

            var (isValid, _, errors) = collection.TryValidate();

            Assert.False(isValid);
            Assert.Contains(errors["DiskEncryptionV3Samples"], message => message.Contains("DellDdpeStatus"));
        }

        [Fact]
        public void TryValidate_ReportsAnEmptyCollectionWithoutDeviceType()
        {
            var (isValid, _, errors) = new SampleCollection().TryValidate();

            Assert.False(isValid);
            Assert.Contains(SampleCollection.EmptySampleCollectionErrorKey, errors.Keys);
            Assert.Contains(SampleCollection.InvalidDeviceTypeErrorKey, errors.Keys);
        }

        [Fact]
        public void TryValidate_RejectsTwoDynamicSamplesOfOneSchema()
        {
            DynamicSample Registration() => new DynamicSample
            {
                SchemaName = "registration", SchemaVersion = "1", SampleProperties = new Dictionary<string, object> { ["RecordTime"] = 5 }
            };
            var collection = new SampleCollection { DeviceType = "WIN_RT", DynamicSamples = new List<DynamicSample> { Registration(), Registration() } };

            var (isValid, _, errors) = collection.TryValidate();

            Assert.False(isValid);
            Assert.True(errors.ContainsKey("DynamicSamples"));
        }
    }

    public class ChangeDetectionTests
    {
        [Fact]
        public void DeepHash_FollowsNestedValuesButSkipsIgnoredNamesAtEveryDepth()
        {
            GoogleDevicePubSubSample Device(string patchLevel, string etag) => new GoogleDevicePubSubSample
            {
                Name = "enterprises/e1/devices/d1",
                SoftwareInfo = new SoftwareInfo { SecurityPatchLevel = patchLevel, ETag = etag },
                PowerManagementEvents = new List<PowerManagementEvent> { new PowerManagementEvent { EventType = "BATTERY_LEVEL_COLLECTED", BatteryLevel = 40 } }
            };
            string Text(GoogleDevicePubSubSample sample) => sample.GetSampleValueToComputeHash(new StringBuilder());

            Assert.Equal(Text(Device("2024-06-01", "a")), Text(Device("2024-06-01", "b")));
            Assert.NotEqual(Text(Device("2024-06-01", "a")), Text(Device("2024-07-01", "a")));
            Assert.Contains("BATTERY_LEVEL_COLLECTED", Text(Device("2024-06-01", "a")));
        }

        [Fact]
        public void GroupHash_HoldsEachEntrysTextOnce()
        {
            var first = new PowerSample { ACLineStatus = 1, BatteryLifePercent = 80 };
            var second = new PowerSample { ACLineStatus = 0, BatteryLifePercent = 20 };
            var group = new InterdependentSample().Add(first).Add(second);

            Assert.Equal(group.SampleType + first.GetSampleValueToComputeHash(new StringBuilder()) + second.GetSampleValueToComputeHash(new StringBuilder()),
                group.GetSampleValueToComputeHash(new StringBuilder()));
        }

        [Fact]
        public void ProfilePoolHash_ChangesWithTheRemovalPasscodeOfAProfileWithoutCertificates()
        {
            string Text(bool hasRemovalPasscode) => new DeviceProfileDevicePoolSample
            {
                DeviceProfileDevicePoolEntries = new List<DeviceProfileDevicePoolEntry> { new DeviceProfileDevicePoolEntry { DisplayName = "Wi-Fi", HasRemovalPasscode = hasRemovalPasscode } }
            }.GetSampleValueToComputeHash(new StringBuilder());

            Assert.NotEqual(Text(false), Text(true));
        }

        [Fact]
        public void LocationHash_StartsWithTheLocationKind()
        {
            var location = new DeviceLocationSample { Latitude = 48, Longitude = 11 };

            Assert.Equal(SampleTypes.DeviceLocation + "4811", location.GetSampleValueToComputeHash(new StringBuilder()));
        }
    }
}
