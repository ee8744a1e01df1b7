/*
 * Sends the BIOS verification status as the sample payload. The override copies
 * BiosVerificationStatus into the handler's SampleObject, then lets the base class build the
 * header and message bytes. Callers must set the property before each send, because its value is
 * read only at that moment.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator.Sender
{
    using VELVEREN.Win32.Unified.Handlers;
    using Core.Business;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Agent.Entity;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity.Sample;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Win32Agent.Common.Rest;

    public class BiosVerificationPartialSampleSenderBusiness : SampleSenderBusiness
    {
        public BiosVerificationPartialSampleSenderBusiness(IUnifiedHandler unifiedHandler,
            IProfileGroupBusiness profileGroupBusiness,
            IAgentSettingBusiness agentSettingBusiness,
            IRestClient restClient,
            IHelper helper,
            ILogger<BiosVerificationPartialSampleSenderBusiness> logger)
            : base(unifiedHandler, profileGroupBusiness, agentSettingBusiness, restClient, helper, logger)
        {
        }

        public int BiosVerificationStatus { get; set; }

        public override Task<SampleResponseEntity> GetSampleMessageWithHeaderBytesAsync(IInterrogatorSample sampleHandler, SampleType sampleType)
        {
            // Stores the boxed int on the caller's handler, so the value stays there after the
            // call returns.
            sampleHandler.SampleObject = BiosVerificationStatus;

            return base.GetSampleMessageWithHeaderBytesAsync(sampleHandler, sampleType);
        }
    }
}
