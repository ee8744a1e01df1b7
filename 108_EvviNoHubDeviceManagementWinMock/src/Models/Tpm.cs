/*
 * Emulates a TPM management object on top of one registry key. The registry manager and the key
 * are given at construction, and every member uses them. Queries read a named value and turn it
 * into the result type. Commands write named values and report 0. Because commands and queries
 * share value names, a command changes what a later query returns: for example, TakeOwnership
 * followed by IsOwned yields true when the stored value reads back as "True".
 */
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Win32;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    public class Tpm : ITpm, IReportToConsole
    { 
        /// <summary>
        /// Performs every read and write against the key.
        /// </summary>
        private readonly IRegistryManager registryManager;
        /// <summary>
        /// Every value name used by this class lives under this key. The key is received from the
        /// caller and is never disposed here.
        /// </summary>
        private readonly RegistryKey key;

        /// <summary>
        /// Both arguments are stored without checks, and the registry key is used by every later
        /// call.
        /// </summary>
        public Tpm(IRegistryManager registryManager, RegistryKey volumeKey)
        {
            this.registryManager = registryManager;
            key = volumeKey;
        }

        /// <summary>
        /// These auto-properties are set only by callers and are not linked to the key, so
        /// IsActivated_InitialValue and IsActivated() can disagree.
        /// </summary>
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

        /// <summary>
        /// A missing or unparsable value yields false, and ReturnValue is always 0. For example, a
        /// stored "True" gives true and "yes" gives false.
        /// </summary>
        public (uint ReturnValue, bool IsActivated) IsActivated()
        {
            var result = registryManager.GetValue(key, "IsActivated");
            var parseResult = bool.TryParse(result?.ToString(), out var value);
            return (0, parseResult && value);
        }

        public (uint ReturnValue, bool IsOwned) IsOwned()
        {
            var result = registryManager.GetValue(key, "IsOwned");
            var parseResult = bool.TryParse(result?.ToString(), out var value);
            return (0, parseResult && value);
        }

        /// <summary>
        /// Both flags are written before "Provision" is read, but neither flag affects the
        /// Information returned. A missing or non-numeric value gives 0.
        /// </summary>
        public (uint ReturnValue, uint Information) Provision(bool forceClear_Allowed, bool physicalPresencePrompts_Allowed)
        {
            registryManager.SetValue(key, "forceClear_Allowed", forceClear_Allowed);
            registryManager.SetValue(key, "physicalPresencePrompts_Allowed", physicalPresencePrompts_Allowed);
            
            var result = registryManager.GetValue(key, "Provision");
            var parseResult = uint.TryParse(result?.ToString(), out var value);
            return (0, parseResult ? value : 0);
        }

        // The methods below follow the three above: a query returns the values named as the WMI
        // method's output parameters (missing ones as false, 0 or null), and a command records
        // the state it changes, under those names where a query reads it, and reports success.
        public uint AddBlockedCommand(uint commandOrdinal) => Record(("IsCommandBlocked", 1));

        /// <summary>
        /// The old value is ignored, and the stored OwnerAuth is overwritten unconditionally.
        /// </summary>
        public uint ChangeOwnerAuth(string newOwnerAuth, string oldOwnerAuth) => Record(("OwnerAuth", newOwnerAuth));

        /// <summary>
        /// Only IsOwned changes; the stored OwnerAuth is left in place.
        /// </summary>
        public uint Clear(string ownerAuth) => Record(("IsOwned", false));

        /// <summary>
        /// The passphrase is ignored, and the result is whatever OwnerAuth holds, or null if
        /// nothing is stored.
        /// </summary>
        public (uint ReturnValue, string OwnerAuth) ConvertToOwnerAuth(string ownerPassPhrase) => (0, ReadString("OwnerAuth"));

        public uint CreateEndorsementKeyPair() => Record(("IsEndorsementKeyPairPresent", true));

        public uint Disable(string ownerAuth) => Record(("IsEnabled", false));

        public uint DisableAutoProvisioning(bool onlyForNextBoot) => Record(("IsAutoProvisioningEnabled", false));

        public uint Enable(string ownerAuth) => Record(("IsEnabled", true));

        public uint EnableAutoProvisioning() => Record(("IsAutoProvisioningEnabled", true));

        /// <summary>
        /// MaxTries is the same value that GetDictionaryAttackParameters reports.
        /// </summary>
        public (uint ReturnValue, uint LockoutCounter, uint MaxTries) GetCapLockoutInfo() => (0, ReadUInt("LockoutCounter"), ReadUInt("MaxTries"));

        public (uint ReturnValue, uint LockoutRecovery, uint MaxTries, uint RecoveryTime) GetDictionaryAttackParameters() => (0, ReadUInt("LockoutRecovery"), ReadUInt("MaxTries"), ReadUInt("RecoveryTime"));

        public (uint ReturnValue, string OwnerAuth) GetOwnerAuth() => (0, ReadString("OwnerAuth"));

        public (uint ReturnValue, string OwnerAuth, uint OwnerAuthStatus) GetOwnerAuthForEscrow() => (0, ReadString("OwnerAuth"), ReadUInt("OwnerAuthStatus"));

        public (uint ReturnValue, uint OwnerAuthStatus) GetOwnerAuthStatus() => (0, ReadUInt("OwnerAuthStatus"));

        /// <summary>
        /// The operation argument has no effect; one stored status answers for every operation.
        /// </summary>
        public (uint ReturnValue, uint ConfirmationStatus) GetPhysicalPresenceConfirmationStatus(uint operation) => (0, ReadUInt("ConfirmationStatus"));

        public (uint ReturnValue, uint Request) GetPhysicalPresenceRequest() => (0, ReadUInt("Request"));

        /// <summary>
        /// Request is shared with GetPhysicalPresenceRequest and is written by
        /// SetPhysicalPresenceRequest.
        /// </summary>
        public (uint ReturnValue, uint Request, uint Response) GetPhysicalPresenceResponse() => (0, ReadUInt("Request"), ReadUInt("Response"));

        public (uint ReturnValue, uint Transition) GetPhysicalPresenceTransition() => (0, ReadUInt("Transition"));

        /// <summary>
        /// A stored value that is not a byte array comes back as null, and the modulus argument is
        /// ignored.
        /// </summary>
        public (uint ReturnValue, byte[] SrkADThumbprint) GetSrkADThumbprint(byte[] srkPublicKeyModulus) => (0, registryManager.GetValue(key, "SrkADThumbprint") as byte[]);

        public (uint ReturnValue, byte[] SrkPublicKeyModulus) GetSrkPublicKeyModulus() => (0, registryManager.GetValue(key, "SrkPublicKeyModulus") as byte[]);

        public (uint ReturnValue, byte[] TcgLog) GetTcgLog() => (0, registryManager.GetValue(key, "TcgLog") as byte[]);

        public uint ImportOwnerAuth(string ownerAuth) => Record(("OwnerAuth", ownerAuth));

        public (uint ReturnValue, bool IsAutoProvisioningEnabled) IsAutoProvisioningEnabled() => (0, ReadBool("IsAutoProvisioningEnabled"));

        public (uint ReturnValue, uint IsCommandBlocked) IsCommandBlocked(uint commandOrdinal) => (0, ReadUInt("IsCommandBlocked"));

        public (uint ReturnValue, bool IsCommandPresent) IsCommandPresent(uint commandOrdinal) => (0, ReadBool("IsCommandPresent"));

        public (uint ReturnValue, bool IsEnabled) IsEnabled() => (0, ReadBool("IsEnabled"));

        public (uint ReturnValue, bool IsEndorsementKeyPairPresent) IsEndorsementKeyPairPresent() => (0, ReadBool("IsEndorsementKeyPairPresent"));

        public (uint ReturnValue, bool IsFIPS) IsFIPS() => (0, ReadBool("IsFIPS"));

        public (uint ReturnValue, uint TestResult) IsKeyAttestationCapable() => (0, ReadUInt("TestResult"));

        public (uint ReturnValue, bool IsLockedOut) IsLockedOut() => (0, ReadBool("IsLockedOut"));

        public (uint ReturnValue, bool IsOwnerClearDisabled) IsOwnerClearDisabled() => (0, ReadBool("IsOwnerClearDisabled"));

        public (uint ReturnValue, bool IsOwnershipAllowed) IsOwnershipAllowed() => (0, ReadBool("IsOwnershipAllowed"));

        public (uint ReturnValue, bool IsPhysicalClearDisabled) IsPhysicalClearDisabled() => (0, ReadBool("IsPhysicalClearDisabled"));

        public (uint ReturnValue, bool IsPhysicalPresenceHardwareEnabled) IsPhysicalPresenceHardwareEnabled() => (0, ReadBool("IsPhysicalPresenceHardwareEnabled"));

        public (uint ReturnValue, bool IsReady) IsReady() => (0, ReadBool("IsReady"));

        public (uint ReturnValue, uint Information, bool IsReady) IsReadyInformation() => (0, ReadUInt("Information"), ReadBool("IsReady"));

        public (uint ReturnValue, bool IsSrkAuthCompatible) IsSrkAuthCompatible() => (0, ReadBool("IsSrkAuthCompatible"));

        public uint OwnerAuthEscrowed(string ownerAuth) => Record(("OwnerAuthEscrowed", true));

        /// <summary>
        /// Clears the shared flag, which unblocks every ordinal at once.
        /// </summary>
        public uint RemoveBlockedCommand(uint commandOrdinal) => Record(("IsCommandBlocked", 0));

        /// <summary>
        /// LockoutCounter is written first, then IsLockedOut.
        /// </summary>
        public uint ResetAuthLockOut(string ownerAuth) => Record(("LockoutCounter", 0), ("IsLockedOut", false));

        public uint ResetSrkAuth(string ownerAuth) => Record(("IsSrkAuthCompatible", true));

        public (uint ReturnValue, byte[] SelfTestResult) SelfTest() => (0, registryManager.GetValue(key, "SelfTestResult") as byte[]);

        /// <summary>
        /// requestParameter is not stored; only the request becomes visible to the physical
        /// presence queries.
        /// </summary>
        public uint SetPhysicalPresenceRequest(uint request, uint requestParameter) => Record(("Request", request));

        /// <summary>
        /// OwnerAuth is written before IsOwned, so a failure in the second write leaves the new
        /// auth stored while ownership is unchanged.
        /// </summary>
        public uint TakeOwnership(string ownerAuth) => Record(("OwnerAuth", ownerAuth), ("IsOwned", true));

        /// <summary>
        /// Returns a fixed text that does not reflect any stored state.
        /// </summary>
        public string ReportToConsole() => "Win32_Tpm=@";

        /// <summary>
        /// Writes the pairs in the order given and always returns 0. An exception from SetValue
        /// stops the loop and keeps the writes made before it.
        /// </summary>
        private uint Record(params (string name, object value)[] values)
        {
            foreach (var (name, value) in values)
            {
                registryManager.SetValue(key, name, value);
            }

            return 0;
        }

        /// <summary>
        /// A missing value has a null ToString result, which fails parsing and yields false.
        /// </summary>
        private bool ReadBool(string name) => bool.TryParse(registryManager.GetValue(key, name)?.ToString(), out var value) && value;

        /// <summary>
        /// A negative or non-numeric text yields 0. For example, "42" gives 42, while "-1" and
        /// "abc" give 0.
        /// </summary>
        private uint ReadUInt(string name) => uint.TryParse(registryManager.GetValue(key, name)?.ToString(), out var value) ? value : 0;

        /// <summary>
        /// Returns null for a missing value; a value of any other type is returned as its ToString
        /// text.
        /// </summary>
        private string ReadString(string name) => registryManager.GetValue(key, name)?.ToString();
    }
}
