/*
 * Declares one asynchronous operation that sends a unified application sample model and reports
 * success as a boolean.
 */
using System.Threading.Tasks;

using LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling;

namespace AgentHandler.UnifiedAppSample
{
    public interface IUnifiedAppSampleSender
    {
        Task<bool> SendUnifiedAppSampleAsync(ApplicationSampleRequestV1Model appSample);
    }
}
