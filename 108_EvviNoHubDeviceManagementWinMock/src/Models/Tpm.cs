using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Win32;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    public class Tpm : ITpm, IReportToConsole
    { 
        private readonly IRegistryManager registryManager;
        private readonly RegistryKey key;

        /// <summary>
        /// The given key is where every value below is read and written.
        /// </summary>
        public Tpm(IRegistryManager registryManager, RegistryKey volumeKey)
        {
            this.registryManager = registryManager;
            key = volumeKey;
        }

        public bool IsActivated_InitialValue { get; set; }
        public bool IsEnabled_InitialValue { get; set; }
        public bool IsOwned_InitialValue { get; set; }
        public uint ManufacturerId { get; set; }
        public string ManufacturerIdTxt { get; set; }
        public string ManufacturerVersion { get; set; }
        public string ManufacturerVersionFull20 { get; set; }
        public string ManufacturerVersionInfo { get; set; }
        public string PhysicalPresenceVersionInfo { get; set; }
        public string SpecVersion { get; set; }

        public (uint returnCode, bool present) IsActivated()
        {
            var result = registryManager.GetValue(key, "IsActivated");
            // A missing value, or text that is not "true"/"false" (case-insensitive, spaces
            // allowed), counts as not activated rather than an error; the return code is always 0.
            var parseResult = bool.TryParse(result?.ToString(), out var value);
            return (0, parseResult && value);
        }

        public (uint returnCode, bool ownedStatus) IsOwned()
        {
            var result = registryManager.GetValue(key, "IsOwned");
            var parseResult = bool.TryParse(result?.ToString(), out var value);
            return (0, parseResult && value);
        }

        public (uint returnCode, uint commandReturnValue) Provision(bool forceClear_Allowed, bool physicalPresencePrompts_Allowed)
        {
            registryManager.SetValue(key, "forceClear_Allowed", forceClear_Allowed);
            registryManager.SetValue(key, "physicalPresencePrompts_Allowed", physicalPresencePrompts_Allowed);
            
            // The result is read back from the stored "Provision" value, not derived from the two
            // options just written, so a test sets it beforehand.
            var result = registryManager.GetValue(key, "Provision");
            var parseResult = uint.TryParse(result?.ToString(), out var value);
            // Missing or non-numeric values, and negatives or numbers above uint.MaxValue, all
            // fall back to 0, which cannot be told apart from a stored 0.
            return (0, parseResult ? value : 0);
        }
    }
}
