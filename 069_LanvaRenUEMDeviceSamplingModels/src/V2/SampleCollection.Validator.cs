using LanvaRen.UEM.DeviceSampling.Models.V2.DeclarativeManagement;
using LanvaRen.UEM.DeviceSampling.Models.V2.MdmAgent;
using LanvaRen.UEM.DeviceSampling.Models.V2.Scripts;
using LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates;
using LanvaRen.UEM.DeviceSampling.Models.V2.WindowsServices;
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    public partial class SampleCollection
    {
        private sealed partial class Validator : AbstractValidator<SampleCollection>
        {
        }
    }
}
