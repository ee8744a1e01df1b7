/*
 * Declares appending a BIOS verification status, with or without an attestation result, to a
 * security sample byte list, and processing that list asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation
{
    public interface IBiosAttestationProcessor
    {
        void AppendDellBiosAttestationResult(List<byte> windowsSecurityInfoSample, BiosVerificationResult biosVerificationStatus);
        void AppendDellBiosAttestationResult(List<byte> windowsSecurityInfoSample, BiosVerificationResult biosVerificationStatus, BiosAttestationResult biosAttestationResult);
        Task ProcessAsync(List<byte> windowsSecurityInfoSample);
    }
}
