/*
 * Turns a collected AppCollectionEntity into an ApplicationSampleRequestV1Model and reports
 * failure through Result.
 */
using LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace EvviNo.Hub.DeviceManagementResources.Apps.UnifiedAppSample
{
    public interface IUnifiedAppSampleBuilder
    {
        Result<ApplicationSampleRequestV1Model> BuildUnifiedAppSample(AppCollectionEntity appCollectionEntity);
    }
}
