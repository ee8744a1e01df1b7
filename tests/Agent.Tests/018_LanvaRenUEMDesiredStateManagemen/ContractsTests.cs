using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Action;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Policy;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Sync;
using LanvaRen.UEM.Messaging;
using Xunit;

namespace Agent.Tests.DesiredStateManagementMessagingContracts
{
    public class ContractsTests
    {
        [Fact]
        public void QueueMessages_AreTenantMessagesAcceptedByTheQueues()
        {
            MessageTypeValidator.ValidateMessageType<SyncRequestMessage>();
            MessageTypeValidator.ValidateMessageType<OverrideCreationMessage>();
            MessageTypeValidator.ValidateMessageType<OverrideDeletionMessage>();
            MessageTypeValidator.ValidateMessageType<OnboardingStatusChangeMessage>();
            MessageTypeValidator.ValidateMessageType<ResourceActionResultMessage>();
        }

        [Fact]
        public void ResourcePolicy_UsesWireNamesAndKeepsMissingBackoffAtZero()
        {
            var serializer = new DataContractJsonSerializer(typeof(ResourcePolicy));
            var policy = new ResourcePolicy { IsRequired = true, IsEVM = true, RetryCount = 3, TimeOutInSeconds = 60 };

            string json;
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, policy);
                json = Encoding.UTF8.GetString(stream.ToArray());
            }

            Assert.Contains("\"is_required\":true", json);
            Assert.Contains("\"is_evm\":true", json);
            Assert.Contains("\"retry_count\":3", json);
            Assert.Contains("\"timeout\":60", json);
            Assert.Contains("\"retry_backoff\":1", json);

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes("{\"timeout\":30}")))
            {
                var read = (ResourcePolicy)serializer.ReadObject(stream);
                Assert.Equal(30, read.TimeOutInSeconds);
                Assert.Equal(0, read.RetryBackoffRate);
            }
        }
    }
}
