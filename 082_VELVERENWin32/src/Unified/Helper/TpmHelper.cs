/*
 * Reads PCR 1 from the SHA-1 bank through the Windows TPM Base Services, returning the digest as a
 * hex string. Any failure is logged and yields null.
 */
namespace VELVEREN.Win32.Unified.Helper
{
    using System;
    using Microsoft.Extensions.Logging;
    using Tpm2Lib;

    public class TpmHelper : ITpmHelper
    {
        private readonly ILogger<TpmHelper> logger;

        public TpmHelper(ILogger<TpmHelper> logger)
        {
            this.logger = logger;
        }

        public string GetPCR1ValueFromTPM()
        {
            try
            {
                var tpmDevice = new TbsDevice(true);

                // The device must be connected before Tpm2 wraps it.
                tpmDevice.Connect();

                using (var tpm = new Tpm2(tpmDevice, Behavior.Strict))
                {
                    var pcrSelection = new[] { new PcrSelection(TpmAlgId.Sha1, new uint[] { 1 }) };

                    tpm.PcrRead(pcrSelection, out var pcrSelectionOut, out var pcrvaluesOut);

                    // The TPM reports which selection it actually read, and any mismatch is
                    // treated as a failure.
                    if (pcrSelectionOut[0] != pcrSelection[0])
                    {
                        this.logger.LogError("Unexpected PCR-set");

                        return null;
                    }

                    // Produces uppercase hyphen-separated hex; bytes {0x0A, 0xFF} become "0A-FF".
                    return BitConverter.ToString(pcrvaluesOut[0].buffer);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error occurred while reading TPM PCR1");

                return null;
            }
        }
    }
}
