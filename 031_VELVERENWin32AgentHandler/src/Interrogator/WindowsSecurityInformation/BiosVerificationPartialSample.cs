using System;
using System.Collections.Generic;
using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.AgentHandler.Common;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.WindowsSecurityInformation;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation;

/// <summary>
/// Implementation of PartialSample for BIOS Attestation.
/// </summary>
public class BiosVerificationPartialSample : IBiosVerificationPartialSample
{
    private readonly ILogger<BiosVerificationPartialSample> logger;
    private readonly IBiosAttestationProcessor biosAttestationProcessor;
    private readonly IHelper helper;

    /// <summary>
    /// Creates a new instance of Bios Attestation Partial Sample
    /// </summary>
    public BiosVerificationPartialSample(
        IBiosAttestationProcessor biosAttestationProcessor,
        ILogger<BiosVerificationPartialSample> logger,
        IHelper helper)
    {
        this.biosAttestationProcessor = biosAttestationProcessor;
        this.logger = logger;
        this.helper = helper;
    }

    /// <summary>
    /// Gets or sets Sample object
    /// </summary>
    public object SampleObject { get; set; }

    /// <summary>
    /// Creates sample message
    /// </summary>
    /// <returns>Message entity</returns>
    public async Task<SampleMessageEntity> PrepareSamplesAsync()
    {
        var retVal = new SampleMessageEntity();
        var winSecuritySample = new List<byte>();
        try
        {
            // The version marker must come first, ahead of anything the processor appends.
            winSecuritySample.Add((byte)UEMVersion.VersionOne);

            var samplingVersion = await helper.GetServerVersionAsync().ConfigureAwait(false);
            // ProcessAsync checks the same threshold again, so both sides choose the same layout
            // for a given server version.
            bool is2602OrAbove = samplingVersion.IsVersionGreaterThanOrEqualToUemPatch("26.2.0.0");
            InterrogatorEnumerations requestMode;
            if (is2602OrAbove)
            {
                await this.biosAttestationProcessor.ProcessAsync(winSecuritySample).ConfigureAwait(false);
                requestMode = InterrogatorEnumerations.WindowsSecurityInformationSampleV5;
            }
            else
            {
                // A null SampleObject throws NullReferenceException when unboxed; the exception is
                // caught below and yields an empty message.
                this.biosAttestationProcessor.AppendDellBiosAttestationResult(winSecuritySample, (BiosVerificationResult)this.SampleObject);
                requestMode = InterrogatorEnumerations.WindowsSecurityInformationSampleV3;
            }

            if (winSecuritySample.Count > 0)
            {
                retVal.SampleMessage = Utility.AddHeaderToSample(winSecuritySample, requestMode);
            }
        }
        catch (Exception ex)
        {
            // On any failure the message is an empty array rather than a partially built sample.
            retVal.SampleMessage = Array.Empty<byte>();
            this.logger.LogError(ex, "Error on creating Bios Verification Partial Sample");
        }

        return retVal;
    }
}
