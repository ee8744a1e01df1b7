/*
 * Builds SyncML Exec commands that upgrade a device's Windows edition using product keys from the
 * profile's licensing payloads. GenerateInstallPayload stores the command prefix in a field, then
 * calls the helper only for device families at or above Windows81 in DeviceFamily order. The
 * helper reads that field when building each CmdID, and lower families get an empty string.
 */
using LanvaRen.UEM.SyncML.Generator.Profiles.Helper;
using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
using LanvaRen.UEM.SyncML.Generator.Profiles.Validators;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using System.Linq;
using System.Text;
using GeneratorInterfaces = LanvaRen.UEM.SyncML.Generator.Interfaces;
using SyncMLGenerator = LanvaRen.UEM.SyncML.Generator.Implementations;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    public class WindowsLicensingPayloadGenerator : IPayloadGenerator
    {
        public const string PrefixToSetWindows10DesktopLicense = "./Device/Vendor/MSFT/WindowsLicensing/UpgradeEditionWithProductKey";
        private readonly GeneratorInterfaces.ITransactionProvider transactionProvider;
        /// <summary>
        /// Carries the prefix from GenerateInstallPayload to the helper, so it is overwritten on
        /// each call and must be set before the helper runs.
        /// </summary>
        private string commandPattern = string.Empty;

        public WindowsLicensingPayloadGenerator(GeneratorInterfaces.ITransactionProvider transactionProvider = null)
        {
            this.transactionProvider = transactionProvider ?? new SyncMLGenerator.TransactionProvider();
        }

        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            commandPattern = profileContextData.CommandPrefix;

            StringBuilder installPayload = new StringBuilder();

            // Compares enum order, so any family declared after Windows81 also qualifies.
            if (deviceContext.ModelFamily >= DeviceFamily.Windows81)
            {
                installPayload.Append(GenerateWindows10DesktopLicensingPayloadXml(profileContextData));
            }

            return installPayload.ToString();
        }

        private string GenerateWindows10DesktopLicensingPayloadXml(ProfileContext profileContext)
        {
            StringBuilder atomPayload = new StringBuilder();

            // The PayloadType match is exact and case-sensitive; other payloads in the profile are
            // ignored.
            var licenseKeys = profileContext.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == "com.lanvaren.windows.licensing");
            foreach (var payload in licenseKeys)
            {
                string licenseKey = payload["LicenseKey"];
                // Payloads with a null or empty key are skipped; each remaining key gets its own
                // Exec with a new identifier request, joined to the prefix with a dot when one is
                // set.
                if (!string.IsNullOrEmpty(licenseKey))
                {
                    atomPayload.Append(PayloadXsdHelper.ExecNodeSerializer(licenseKey, PrefixToSetWindows10DesktopLicense, (PayloadXsdHelper.MetaDataType.String), string.IsNullOrEmpty(commandPattern) ? transactionProvider.GetTransactionIdentifier : $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}"));
                }
            }
            return ProfileBaseCommandProcessor.FormatPayload(atomPayload.ToString());
        }
    }
}
