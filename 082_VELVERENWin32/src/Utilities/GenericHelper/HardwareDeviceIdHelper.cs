using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.Utilities.GenericHelper
{
    public class HardwareDeviceIdHelper: IHardwareDeviceIdHelper
    {
        private readonly ILogger<HardwareDeviceIdHelper> logger;

        public HardwareDeviceIdHelper(ILogger<HardwareDeviceIdHelper> logger)
        {
            this.logger = logger;
        }

        [DllImport("clipc.dll")]
        static extern int GetOfflineDeviceUniqueID(uint saltLength,
                                            byte[] saltBytes,
                                            out RETRIEVAL_METHOD method,
                                            ref uint pcbSystemId,
                                            byte[] rgbSystemId,
                                            uint unk1,
                                            uint unk2);

        private readonly string salt = "0xc3b0372ba1d759489baad7c3810cdd2d";

        public string GetOmadmHardwareDeviceId()
        {
            try
            {
                // Build the initial buffer for the API call based on the salt.
                byte[] saltBytes;
                if (salt.StartsWith("0x") && (salt.Length % 2) == 0)
                {
                    // Convert ex. "0x4273" into new byte[]{ 0x42, 0x73 }
                    saltBytes = new byte[(salt.Length - 2) / 2];
                    for (int i = 2; i < salt.Length; i += 2)
                        saltBytes[(i / 2) - 1] = Convert.ToByte(salt.Substring(i, 2), 16);
                }
                else
                {
                    saltBytes = Encoding.ASCII.GetBytes(salt);
                }
                uint saltLength = (uint)saltBytes.Length;

                // Call the API with a buffer large enough for the output (20 for SHA-1, 32 for SHA-256)
                uint systemIdBufferLength = 32;
                byte[] systemIdBuffer = new byte[systemIdBufferLength];
                RETRIEVAL_METHOD method;
                int result = GetOfflineDeviceUniqueID(saltLength, saltBytes, out method, ref systemIdBufferLength, systemIdBuffer, 0, 0);

                if (result < 0)
                {
                    logger.LogError("An error occurred while retrieving HwDevID");
                    return string.Empty;
                }
                logger.LogDebug("Got device-unique ID via method {rm}", method);

                // Convert the output buffer to a hex string (typically HardwareDevID is expected in hex format)
                var hexStr = new StringBuilder();
                for (int i = 0; i < systemIdBufferLength; i++)
                    hexStr.Append(systemIdBuffer[i].ToString("x2"));

                return hexStr.ToString();
            }
            catch (DllNotFoundException ex)
            {
                logger.LogInformation("An error occurred while retrieving HwDevID: {Message}", ex.Message);  
                return string.Empty;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "An error occurred while retrieving HwDevID");
                return string.Empty;
            }
        }

        /// <summary>
        /// Possible retrieval methods
        /// </summary>
        enum RETRIEVAL_METHOD
        {
            ODUID_DEFAULT,                   // clipc ODUID v1 hash
            ODUID_TPM_EK,                    // EKpub + ClipSVC salt
            ODUID_UEFI_VARIABLE_TPM,         // EKpub + ClipSVC salt
            ODUID_UEFI_VARIABLE_RANDOMSEED,  // UEFI Variable Random Seed + ClipSVC salt
            ODUID_UEFI_DEV_LOCK_UNLOCK,      // UEFI Device Locked/Unlocked Flag Identifier + ClipSVC salt
            ODUID_XBOX_CONSOLE_ID,           // Xbox Console SerialNumber + ClipSVC salt
            ODUID_REGISTRY_ENTRY,            // SQM MachineID
        }
    }
}
