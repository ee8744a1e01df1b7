/*
 * Reports whether unified app sampling is enabled and maps a registry view to an architecture
 * type.
 */
using System.Threading.Tasks;
using Microsoft.Win32;
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;

namespace VELVEREN.Win32.Utilities.UnifiedAppSample
{
    public interface IUnifiedAppSampleUtility
    {
        Task<bool> IsUnifiedAppSamplingEnabledAsync();
        ArchitectureType GetArchitectureType(RegistryView view);
    }
}
