using LanvaRen.UEM.DeviceSampling.Models.V2.ClusterConfigurationProfile;
using LanvaRen.UEM.DeviceSampling.Models.V2.DeclarativeManagement;
using LanvaRen.UEM.DeviceSampling.Models.V2.DeviceGeolocation;
using LanvaRen.UEM.DeviceSampling.Models.V2.DNSSecurity;
using LanvaRen.UEM.DeviceSampling.Models.V2.E164DialingProfile;
using LanvaRen.UEM.DeviceSampling.Models.V2.LiteMonitorSampleModel;
using LanvaRen.UEM.DeviceSampling.Models.V2.LiteMonitorSampleModel.PerfMon;
using LanvaRen.UEM.DeviceSampling.Models.V2.M365_Teams;
using LanvaRen.UEM.DeviceSampling.Models.V2.MdmAgent;
using LanvaRen.UEM.DeviceSampling.Models.V2.MDMCompliance;
using LanvaRen.UEM.DeviceSampling.Models.V2.Onboarding.AndroidOnboarding;
using LanvaRen.UEM.DeviceSampling.Models.V2.Onboarding.AppleOnboarding;
using LanvaRen.UEM.DeviceSampling.Models.V2.Onboarding.WindowsOnboarding;
using LanvaRen.UEM.DeviceSampling.Models.V2.OutlookMam;
using LanvaRen.UEM.DeviceSampling.Models.V2.RegulatoryAndComplianceProfile.Wifi;
using LanvaRen.UEM.DeviceSampling.Models.V2.Scripts;
using LanvaRen.UEM.DeviceSampling.Models.V2.SoftwareInventory;
using LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates;
using LanvaRen.UEM.DeviceSampling.Models.V2.UserManagement;
using LanvaRen.UEM.DeviceSampling.Models.V2.WindowsServices;
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public partial class SampleCollection
    {
        private sealed partial class Validator : AbstractValidator<SampleCollection>
        {
        }
    }
}
