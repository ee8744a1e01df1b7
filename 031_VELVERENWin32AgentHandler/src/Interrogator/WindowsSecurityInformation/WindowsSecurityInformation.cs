using VELVEREN.Win32.Utilities.FeatureHelper;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.FileSignatureValidator;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.NetworkHelper;
using VELVEREN.Win32.Utilities.Powershell;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation;

/// <summary>
/// BIOS Verification Result Processor
/// </summary>
public interface IBiosAttestationProcessor
{
    /// <summary>
    /// Asynchronously process and append the BIOS signing data to the user supplied list of bytes
    /// </summary>
    /// <param name="windowsSecurityInfoSample">data will be appended to this list of bytes</param>
    Task ProcessAsync(List<byte> windowsSecurityInfoSample);

    /// <summary>
    /// Append result to windows security info sample.
    /// </summary>
    /// <param name="windowsSecurityInfoSample"></param>
    /// <param name="biosVerificationStatus"></param>
    void AppendDellBiosAttestationResult(List<byte> windowsSecurityInfoSample, BiosVerificationResult biosVerificationStatus);

    /// <summary>
    /// Append result to windows security info sample.
    /// </summary>
    /// <param name="windowsSecurityInfoSample"></param>
    /// <param name="biosVerificationStatus"></param>
    /// <param name="biosAttestationResult"></param>
    void AppendDellBiosAttestationResult(List<byte> windowsSecurityInfoSample, BiosVerificationResult biosVerificationStatus, BiosAttestationResult biosAttestationResult);
}

/// <summary>
/// Providers helpers for BIOS Attestation
/// </summary>
public interface IBiosAttestationResponseHelper
{
    /// <summary>
    /// Test if a signed response (file) exists
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    bool SignedResponseExists(string path);

    /// <summary>
    /// Reads all (contents of the file) and returns as a string
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    string ReadSignedResponse(string path);
}
