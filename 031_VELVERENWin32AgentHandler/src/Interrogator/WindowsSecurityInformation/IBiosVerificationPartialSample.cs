using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.AgentHandler.Interrogator;
using VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation;

/// <summary>
/// Bios Verification Partial Sample
/// </summary>
public interface IBiosVerificationPartialSample : IInterrogatorSample
{
    /// <summary>
    /// Prepare sample with Windows security information sample header and BIOS verification data.
    /// </summary>
    /// <returns>Prepared sample</returns>
    Task<SampleMessageEntity> PrepareSamplesAsync();
}
