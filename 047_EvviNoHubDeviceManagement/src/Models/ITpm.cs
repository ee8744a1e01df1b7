namespace EvviNo.Hub.Device.Management.Models
{

    /// <summary>
    /// Contract for the security chip. Every operation reports a uint status code, and methods with
    /// output return it as the first tuple item.
    /// </summary>
    public interface ITpm : IReportToConsole
    {

        /// <summary>
        /// These _InitialValue flags are stored properties that can go stale. IsActivated,
        /// IsEnabled and IsOwned are methods that query the current state.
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
        /// <summary>
        /// The new value is the first argument and the old one the second. Both are strings, so
        /// swapping them still compiles.
        /// </summary>
        uint ChangeOwnerAuth(string newOwnerAuth, string oldOwnerAuth);
        uint Clear(string ownerAuth);
        (uint returnValue, string ownerAuth) ConvertToOwnerAuth(string ownerPassPhrase);
        uint CreateEndorsementKeyPair();
        uint Disable(string ownerAuth);
        /// <summary>
        /// With onlyForNextBoot set to true, auto-provisioning is disabled only for the next boot;
        /// with false it stays off until re-enabled.
        /// </summary>
        uint DisableAutoProvisioning(bool onlyForNextBoot);
        uint Enable(string ownerAuth);
        uint EnableAutoProvisioning();
        (uint returnValue, uint lockoutCount, uint lockoutInterval, uint lockoutMax) GetCapLockoutInfo();
        (uint returnValue, uint TotalNumberOfDAPunishments, uint DAPunishmentInterval, uint DAPunishmentDelta, uint MaxAuthFailures) GetDictionaryAttackParameters();
        (uint returnValue, string ownerAuth) GetOwnerAuth();
        (uint returnValue, string ownerAuthForEscrow, uint version) GetOwnerAuthForEscrow();
        (uint returnValue, uint status) GetOwnerAuthStatus();
        (uint returnValue, uint confirmationStatus) GetPhysicalPresenceConfirmationStatus(uint operation);
        (uint returnValue, uint request) GetPhysicalPresenceRequest();
        (uint returnValue, uint physicalPresenceResponse, uint requestParameter) GetPhysicalPresenceResponse();
        (uint returnValue, uint lifetimeLockState) GetPhysicalPresenceTransition();
        (uint returnValue, byte[] unSRKData) GetSrkADThumbprint(byte[] srkPublicKeyModulus);
        (uint returnValue, byte[] srkPublicKeyModulus) GetSrkPublicKeyModulus();
        (uint returnValue, byte[] tcgLog) GetTcgLog();
        uint ImportOwnerAuth(string ownerAuth);
        (uint returnValue, bool isActivated) IsActivated();
        (uint returnValue, bool isAutoProvisioningEnabled) IsAutoProvisioningEnabled();
        (uint returnValue, uint result) IsCommandBlocked(uint commandOrdinal);
        (uint returnValue, bool isImplemented) IsCommandPresent(uint commandOrdinal);
        (uint returnValue, bool isEnabled) IsEnabled();
        (uint returnValue, bool isEndorsementKeyPairPresent) IsEndorsementKeyPairPresent();
        (uint returnValue, bool isFIPS) IsFIPS();
        (uint returnValue, uint isKeyAttestationCapable) IsKeyAttestationCapable();
        (uint returnValue, bool isLockedOut) IsLockedOut();
        (uint returnValue, bool isOwned) IsOwned();
        (uint returnValue, bool isOwnerClearDisabled) IsOwnerClearDisabled();
        (uint returnValue, bool isOwnershipAllowed) IsOwnershipAllowed();
        (uint returnValue, bool isPhysicalClearDisabled) IsPhysicalClearDisabled();
        (uint returnValue, bool isPhysicalPresenceHardwareEnabled) IsPhysicalPresenceHardwareEnabled();
        (uint returnValue, bool isReady) IsReady();
        (uint returnValue, uint isReady, bool firstPass) IsReadyInformation();
        (uint returnValue, bool isSrkAuthCompatible) IsSrkAuthCompatible();
        uint OwnerAuthEscrowed(string ownerAuth);
        (uint returnValue, uint physicalPresenceResponse) Provision(bool forceClear_Allowed, bool physicalPresencePrompts_Allowed);
        uint RemoveBlockedCommand(uint commandOrdinal);
        uint ResetAuthLockOut(string ownerAuth);
        uint ResetSrkAuth(string ownerAuth);
        (uint returnValue, byte[] testResults) SelfTest();
        /// <summary>
        /// Queues a request together with its parameter, and GetPhysicalPresenceRequest and
        /// GetPhysicalPresenceResponse read it back.
        /// </summary>
        uint SetPhysicalPresenceRequest(uint request, uint requestParameter);
        uint TakeOwnership(string ownerAuth);
    }
}
