/*
 * Declares two asynchronous calls that return a baseline sample payload, one original and one V2
 * that takes whether a user session is active.
 */
using VELVEREN.Win32.BaselineGPO.Model.Compliance;
using VELVEREN.Win32.BaselineGPO.Model.Sample.V2;

namespace VELVEREN.Win32.BaselineGPO.Interface
{
    public interface ISampleClient
    {
        Task<BaselineSamplePayload> GetBaselineSampleAsync();

        Task<BaselineSamplePayloadV2> GetBaselineSampleV2Async(bool activeUserSession);
    }
}
