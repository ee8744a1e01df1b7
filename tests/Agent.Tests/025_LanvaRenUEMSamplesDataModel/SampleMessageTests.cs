using System.Linq;
using Google.Protobuf;
using LanvaRen.UEM.SamplesDataModel.BitLocker;
using LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling;
using Xunit;

namespace Agent.Tests.LanvaRenUEMSamplesDataModel
{
    public class SampleMessageTests
    {
        [Fact]
        public void DiskEncryptionSample_RoundTripsDriveDetails()
        {
            var drive = new BitlockerDriveDetail
            {
                VolumeIdentifier = "vol-1", DriveLetter = "C:", VolumeType = VolumeType.BootVolume,
                ConversionStatus = ConversionStatusType.FullyEncrypted, PercentageEncrypted = 100,
                EncryptionMethod = EncryptionMethodType.XtsAes256, SuspendedStatus = SuspendedStatusType.SuspendedScheduled,
                DellDdpeStatus = DellDdpeStatusType.Disabled, NumRebootsRemaining = 2
            };
            drive.KeyProtectors.Add(new KeyProtector { KeyProtectorId = "kp", KeyProtectorType = KeyProtectorType.Tpm });
            var message = new DiskEncryptionSampleMessage();
            message.Drives.Add(drive);

            var read = DiskEncryptionSampleMessage.Parser.ParseFrom(message.ToByteArray());

            Assert.Equal(message, read);
            Assert.Equal(KeyProtectorType.Tpm, read.Drives.Single().KeyProtectors.Single().KeyProtectorType);
            // The diagnostic text goes through the descriptors of every file the message uses.
            Assert.Contains("\"conversionStatus\": \"CONVERSION_STATUS_TYPE_FULLY_ENCRYPTED\"", read.Drives.ToString());
        }

        [Fact]
        public void DiskEncryptionSampleResponse_ReadsServerKeyProtectors()
        {
            var reply = new DiskEncryptionSampleResponse();
            var detail = new DiskEncryptionSampleResponse.Types.BitLockerDriveDetail { VolumeIdentifier = "vol-1" };
            detail.KeyProtectors.Add(new KeyProtector { KeyProtectorId = "kp", RecoveryKey = "123-456" });
            reply.BitlockerDriveDetails.Add(detail);

            var read = DiskEncryptionSampleResponse.Parser.ParseFrom(reply.ToByteArray());

            var protector = read.BitlockerDriveDetails.Single().KeyProtectors.Single();
            Assert.Equal(KeyProtectorType.NumericalPassword, protector.KeyProtectorType);
            Assert.Equal("123-456", protector.RecoveryKey);
        }

        [Fact]
        public void RemovableDrivesSample_RoundTripsDrives()
        {
            var message = new RemovableDrivesSampleMessage();
            message.Drives.Add(new BitlockerRemovableDriveDetail { FriendlyName = "USB Drive", LockStatus = true });

            var read = RemovableDrivesSampleMessage.Parser.ParseFrom(message.ToByteArray());

            Assert.Equal("USB Drive", read.Drives.Single().FriendlyName);
            Assert.Contains("\"lockStatus\": true", read.ToString());
        }

        [Fact]
        public void ApplicationSampleRequest_RoundTripsManagedApplications()
        {
            var request = new ApplicationSampleRequestV1Model { IsPartialSample = true };
            request.ApplicationSamples.Add(new ApplicationSampleV1Model
            {
                ReportedName = "Editor", ApplicationArchitecture = ApplicationArchitecture.X8664Bit,
                ReportedType = ApplicationReportedType.Win32, SampleSource = SampleSource.Mdm,
                Management = new DeviceApplicationManagement
                {
                    IsManaged = true, Status = ApplicationStatus.Managed,
                    P2PBranchCache = new P2PStatus { BytesFromCache = 10, OriginSourceType = OriginSourceType.P2PBc }
                }
            });

            var read = ApplicationSampleRequestV1Model.Parser.ParseFrom(request.ToByteArray());

            Assert.Equal(request, read);
            Assert.Equal(10, read.ApplicationSamples.Single().Management.P2PBranchCache.BytesFromCache);
            Assert.Contains("\"Status\": \"MANAGED\"", read.ToString());
        }
    }
}
