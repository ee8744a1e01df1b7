/*
 * Builds a device identifier as an uppercase MD5 hex digest. It starts from the EAS client device
 * GUID with its hyphens stripped. When UniversalApiContract version 3 is present and the system
 * reports a publisher-specific id from a real source, it uses the hex encoding of that id instead.
 * ComputeMD5 hashes the chosen string as UTF-8 bytes.
 */
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using Windows.Foundation.Metadata;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.System.Profile;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class DeviceUidService : IDeviceUidService
    {
        public string GenerateDeviceUId(string awDeviceFamily)
        {
            var deviceId = new EasClientDeviceInformation().Id.ToString().Replace("-", "");

            // The publisher system id API needs this contract version, so older systems keep the
            // GUID-based value.
            if (ApiInformation.IsApiContractPresent("Windows.Foundation.UniversalApiContract", majorVersion: 3))
            {
                var id = SystemIdentification.GetSystemIdForPublisher();
                // A None source means no usable id, so the GUID-based value is kept.
                if (id.Source != SystemIdentificationSource.None)
                {
                    deviceId = CryptographicBuffer.EncodeToHexString(id.Id);
                }
            }

            deviceId = ComputeMD5(deviceId);
            // MD5 gives 16 bytes and so 32 hex characters, which ToUpper turns into uppercase.
            return deviceId?.ToUpper();
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the string and returns the 16-byte digest as 32 hex
        /// characters.
        /// </summary>
        internal static string ComputeMD5(string str)
        {
            var alg = HashAlgorithmProvider.OpenAlgorithm(HashAlgorithmNames.Md5);
            var buff = CryptographicBuffer.ConvertStringToBinary(str, BinaryStringEncoding.Utf8);

            var hashed = alg.HashData(buff);
            var res = CryptographicBuffer.EncodeToHexString(hashed);
            return res;
        }
    }
}
