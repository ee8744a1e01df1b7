/*
 * Describes a TPM as a few settable manufacturer and version properties and a large set of
 * actions. Every action returns a uint, either alone or as ReturnValue, the first element of a
 * tuple that carries the requested data. Many actions take an ownerAuth string, the same type that
 * ConvertToOwnerAuth and GetOwnerAuth hand back. IReportToConsole lets the object render itself as
 * text.
 */
namespace EvviNo.Hub.Device.Management.Models
{

    public interface ITpm : IReportToConsole
    {

        /// <summary>
        /// The three *_InitialValue properties are plain stored flags, separate from the
        /// IsActivated, IsEnabled and IsOwned methods, and nothing in the interface ties a stored
        /// value to what those methods return.
        /// </summary>
        bool IsActivated_InitialValue { get; set; }
        bool IsEnabled_InitialValue { get; set; }
        bool IsOwned_InitialValue { get; set; }
        uint ManufacturerId { get; set; }
        string ManufacturerIdTxt { get; set; }
        string ManufacturerVersion { get; set; }
        string ManufacturerVersionFull20 { get; set; }
        string ManufacturerVersionInfo { get; set; }
        string PhysicalPresenceVersionInfo { get; set; }
        string SpecVersion { get; set; }
        uint AddBlockedCommand(uint commandOrdinal);
        uint ChangeOwnerAuth(string newOwnerAuth, string oldOwnerAuth);
        uint Clear(string ownerAuth);
        (uint ReturnValue, string OwnerAuth) ConvertToOwnerAuth(string ownerPassPhrase);
        uint CreateEndorsementKeyPair();
        uint Disable(string ownerAuth);
        uint DisableAutoProvisioning(bool onlyForNextBoot);
        uint Enable(string ownerAuth);
        uint EnableAutoProvisioning();
        (uint ReturnValue, uint LockoutCounter, uint MaxTries) GetCapLockoutInfo();
        (uint ReturnValue, uint LockoutRecovery, uint MaxTries, uint RecoveryTime) GetDictionaryAttackParameters();
        (uint ReturnValue, string OwnerAuth) GetOwnerAuth();
        (uint ReturnValue, string OwnerAuth, uint OwnerAuthStatus) GetOwnerAuthForEscrow();
        (uint ReturnValue, uint OwnerAuthStatus) GetOwnerAuthStatus();
        (uint ReturnValue, uint ConfirmationStatus) GetPhysicalPresenceConfirmationStatus(uint operation);
        (uint ReturnValue, uint Request) GetPhysicalPresenceRequest();
        (uint ReturnValue, uint Request, uint Response) GetPhysicalPresenceResponse();
        (uint ReturnValue, uint Transition) GetPhysicalPresenceTransition();
        (uint ReturnValue, byte[] SrkADThumbprint) GetSrkADThumbprint(byte[] srkPublicKeyModulus);
        (uint ReturnValue, byte[] SrkPublicKeyModulus) GetSrkPublicKeyModulus();
        (uint ReturnValue, byte[] TcgLog) GetTcgLog();
        uint ImportOwnerAuth(string ownerAuth);
        (uint ReturnValue, bool IsActivated) IsActivated();
        (uint ReturnValue, bool IsAutoProvisioningEnabled) IsAutoProvisioningEnabled();
        (uint ReturnValue, uint IsCommandBlocked) IsCommandBlocked(uint commandOrdinal);
        (uint ReturnValue, bool IsCommandPresent) IsCommandPresent(uint commandOrdinal);
        (uint ReturnValue, bool IsEnabled) IsEnabled();
        (uint ReturnValue, bool IsEndorsementKeyPairPresent) IsEndorsementKeyPairPresent();
        (uint ReturnValue, bool IsFIPS) IsFIPS();
        (uint ReturnValue, uint TestResult) IsKeyAttestationCapable();
        (uint ReturnValue, bool IsLockedOut) IsLockedOut();
        (uint ReturnValue, bool IsOwned) IsOwned();
        (uint ReturnValue, bool IsOwnerClearDisabled) IsOwnerClearDisabled();
        (uint ReturnValue, bool IsOwnershipAllowed) IsOwnershipAllowed();
        (uint ReturnValue, bool IsPhysicalClearDisabled) IsPhysicalClearDisabled();
        (uint ReturnValue, bool IsPhysicalPresenceHardwareEnabled) IsPhysicalPresenceHardwareEnabled();
        (uint ReturnValue, bool IsReady) IsReady();
        (uint ReturnValue, uint Information, bool IsReady) IsReadyInformation();
        (uint ReturnValue, bool IsSrkAuthCompatible) IsSrkAuthCompatible();
        uint OwnerAuthEscrowed(string ownerAuth);
        (uint ReturnValue, uint Information) Provision(bool forceClear_Allowed, bool physicalPresencePrompts_Allowed);
        uint RemoveBlockedCommand(uint commandOrdinal);
        uint ResetAuthLockOut(string ownerAuth);
        uint ResetSrkAuth(string ownerAuth);
        (uint ReturnValue, byte[] SelfTestResult) SelfTest();
        /// <summary>
        /// SetPhysicalPresenceRequest takes a request and its parameter, while
        /// GetPhysicalPresenceRequest, GetPhysicalPresenceResponse and
        /// GetPhysicalPresenceTransition each read back uint values of their own.
        /// </summary>
        uint SetPhysicalPresenceRequest(uint request, uint requestParameter);
        uint TakeOwnership(string ownerAuth);
    }
}
