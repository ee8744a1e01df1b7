using Microsoft.Management.Infrastructure;
using System;
using System.Diagnostics.CodeAnalysis;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.Models
{
    [ExcludeFromCodeCoverage]
    /// <summary>
    /// Class providing an object representation of a Win32_Tpm instance.
    /// </summary>
    public class Tpm:ITpm, IReportToConsole
    {
        // Object to use to retrieve Win32 object details via WMI invocation.
        private readonly CimInstance instance;

        /// <summary>
        /// Initializes a new instance of the Tpm object.
        /// </summary>
        /// <param name="instance">Instance of a Win32_Tpm object that this object is a representation of.</param>
        internal Tpm(CimInstance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// Gets or sets the IsActivated_InitialValue property value.
        /// </summary>
        public bool IsActivated_InitialValue { get; set; }

        /// <summary>
        /// Gets or sets the IsEnabled_InitialValue property value.
        /// </summary>
        public bool IsEnabled_InitialValue { get; set; }

        /// <summary>
        /// Gets or sets the IsOwned_InitialValue property value.
        /// </summary>
        public bool IsOwned_InitialValue { get; set; }

        /// <summary>
        /// Gets or sets the ManufacturerId property value.
        /// </summary>
        public uint ManufacturerId { get; set; }

        /// <summary>
        /// Gets or sets the ManufacturerIdTxt property value.
        /// </summary>
        public string ManufacturerIdTxt { get; set; }

        /// <summary>
        /// Gets or sets the ManufacturerVersion property value.
        /// </summary>
        public string ManufacturerVersion { get; set; }

        /// <summary>
        /// Gets or sets the ManufacturerVersionFull20 property value.
        /// </summary>
        public string ManufacturerVersionFull20 { get; set; }

        /// <summary>
        /// Gets or sets the ManufacturerVersionInfo property value.
        /// </summary>
        public string ManufacturerVersionInfo { get; set; }

        /// <summary>
        /// Gets or sets the PhysicalPresenceVersionInfo property value.
        /// </summary>
        public string PhysicalPresenceVersionInfo { get; set; }

        /// <summary>
        /// Gets or sets the SpecVersion property value.
        /// </summary>
        public string SpecVersion { get; set; }

        /// <summary>
        /// Invokes the AddBlockedCommand method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="commandOrdinal">Value for the CommandOrdinal input parameter.</param>
        /// <returns>Unsigned 32-bit integer value returned from the method invocation.</returns>
        public uint AddBlockedCommand(
                    uint commandOrdinal)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("CommandOrdinal", commandOrdinal, CimType.UInt32, CimFlags.In));
                return (uint)session.InvokeMethod(this.instance, "AddBlockedCommand", parameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Invokes the ChangeOwnerAuth method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="newOwnerAuth">Value for the NewOwnerAuth input parameter.</param>
        /// <param name="oldOwnerAuth">Value for the OldOwnerAuth input parameter.</param>
        /// <returns>Unsigned 32-bit integer value returned from the method invocation.</returns>
        public uint ChangeOwnerAuth(
                    string newOwnerAuth,
                    string oldOwnerAuth)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("NewOwnerAuth", newOwnerAuth, CimType.String, CimFlags.In));
                parameters.Add(CimMethodParameter.Create("OldOwnerAuth", oldOwnerAuth, CimType.String, CimFlags.In));
                return (uint)session.InvokeMethod(this.instance, "ChangeOwnerAuth", parameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Invokes the Clear method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="ownerAuth">Value for the OwnerAuth input parameter.</param>
        /// <returns>Unsigned 32-bit integer value returned from the method invocation.</returns>
        public uint Clear(
                    string ownerAuth)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("OwnerAuth", ownerAuth, CimType.String, CimFlags.In));
                return (uint)session.InvokeMethod(this.instance, "Clear", parameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Invokes the ConvertToOwnerAuth method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="ownerPassPhrase">Value for the OwnerPassPhrase input parameter.</param>
        /// <returns>A tuple containing the values for the ReturnValue, OwnerAuth out parameters.</returns>
        public (uint ReturnValue, string OwnerAuth) ConvertToOwnerAuth(
                    string ownerPassPhrase)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("OwnerPassPhrase", ownerPassPhrase, CimType.String, CimFlags.In));
                CimMethodResult result = session.InvokeMethod(this.instance, "ConvertToOwnerAuth", parameters);
                string OwnerAuth = (string)result.OutParameters["OwnerAuth"].Value;
                return ((uint)result.ReturnValue.Value, OwnerAuth);
            }
        }

        /// <summary>
        /// Invokes the CreateEndorsementKeyPair method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>Unsigned 32-bit integer value returned from the method invocation.</returns>
        public uint CreateEndorsementKeyPair()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                return (uint)session.InvokeMethod(this.instance, "CreateEndorsementKeyPair", parameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Invokes the Disable method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="ownerAuth">Value for the OwnerAuth input parameter.</param>
        /// <returns>Unsigned 32-bit integer value returned from the method invocation.</returns>
        public uint Disable(
                    string ownerAuth)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("OwnerAuth", ownerAuth, CimType.String, CimFlags.In));
                return (uint)session.InvokeMethod(this.instance, "Disable", parameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Invokes the DisableAutoProvisioning method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="onlyForNextBoot">Value for the OnlyForNextBoot input parameter.</param>
        /// <returns>Unsigned 32-bit integer value returned from the method invocation.</returns>
        public uint DisableAutoProvisioning(
                    bool onlyForNextBoot)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("OnlyForNextBoot", onlyForNextBoot, CimType.Boolean, CimFlags.In));
                return (uint)session.InvokeMethod(this.instance, "DisableAutoProvisioning", parameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Invokes the Enable method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="ownerAuth">Value for the OwnerAuth input parameter.</param>
        /// <returns>Unsigned 32-bit integer value returned from the method invocation.</returns>
        public uint Enable(
                    string ownerAuth)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("OwnerAuth", ownerAuth, CimType.String, CimFlags.In));
                return (uint)session.InvokeMethod(this.instance, "Enable", parameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Invokes the EnableAutoProvisioning method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>Unsigned 32-bit integer value returned from the method invocation.</returns>
        public uint EnableAutoProvisioning()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                return (uint)session.InvokeMethod(this.instance, "EnableAutoProvisioning", parameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Invokes the GetCapLockoutInfo method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, LockoutCounter and MaxTries out parameters.</returns>
        public (uint ReturnValue, uint LockoutCounter, uint MaxTries) GetCapLockoutInfo()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "GetCapLockoutInfo", parameters);
                uint LockoutCounter = (uint)result.OutParameters["LockoutCounter"].Value;
                uint MaxTries = (uint)result.OutParameters["MaxTries"].Value;
                return ((uint)result.ReturnValue.Value, LockoutCounter, MaxTries);
            }
        }

        /// <summary>
        /// Invokes the GetDictionaryAttackParameters method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, LockoutRecovery, MaxTries and RecoveryTime out parameters.</returns>
        public (uint ReturnValue, uint LockoutRecovery, uint MaxTries, uint RecoveryTime) GetDictionaryAttackParameters()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "GetDictionaryAttackParameters", parameters);
                uint LockoutRecovery = (uint)result.OutParameters["LockoutRecovery"].Value;
                uint MaxTries = (uint)result.OutParameters["MaxTries"].Value;
                uint RecoveryTime = (uint)result.OutParameters["RecoveryTime"].Value;
                return ((uint)result.ReturnValue.Value, LockoutRecovery, MaxTries, RecoveryTime);
            }
        }

        /// <summary>
        /// Invokes the GetOwnerAuth method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, OwnerAuth out parameters.</returns>
        public (uint ReturnValue, string OwnerAuth) GetOwnerAuth()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "GetOwnerAuth", parameters);
                string OwnerAuth = (string)result.OutParameters["OwnerAuth"].Value;
                return ((uint)result.ReturnValue.Value, OwnerAuth);
            }
        }

        /// <summary>
        /// Invokes the GetOwnerAuthForEscrow method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, OwnerAuth, OwnerAuthStatus out parameters.</returns>
        public (uint ReturnValue, string OwnerAuth, uint OwnerAuthStatus) GetOwnerAuthForEscrow()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "GetOwnerAuthForEscrow", parameters);
                string OwnerAuth = (string)result.OutParameters["OwnerAuth"].Value;
                uint OwnerAuthStatus = (uint)result.OutParameters["OwnerAuthStatus"].Value;
                return ((uint)result.ReturnValue.Value, OwnerAuth, OwnerAuthStatus);
            }
        }

        /// <summary>
        /// Invokes the GetOwnerAuthStatus method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, OwnerAuthStatus out parameters.</returns>
        public (uint ReturnValue, uint OwnerAuthStatus) GetOwnerAuthStatus()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "GetOwnerAuthStatus", parameters);
                uint OwnerAuthStatus = (uint)result.OutParameters["OwnerAuthStatus"].Value;
                return ((uint)result.ReturnValue.Value, OwnerAuthStatus);
            }
        }

        /// <summary>
        /// Invokes the GetPhysicalPresenceConfirmationStatus method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="operation">Value for the Operation input parameter.</param>
        /// <returns>A tuple containing the values for the ReturnValue, ConfirmationStatus out parameters.</returns>
        public (uint ReturnValue, uint ConfirmationStatus) GetPhysicalPresenceConfirmationStatus(
                    uint operation)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("Operation", operation, CimType.UInt32, CimFlags.In));
                CimMethodResult result = session.InvokeMethod(this.instance, "GetPhysicalPresenceConfirmationStatus", parameters);
                uint ConfirmationStatus = (uint)result.OutParameters["ConfirmationStatus"].Value;
                return ((uint)result.ReturnValue.Value, ConfirmationStatus);
            }
        }

        /// <summary>
        /// Invokes the GetPhysicalPresenceRequest method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, Request out parameters.</returns>
        public (uint ReturnValue, uint Request) GetPhysicalPresenceRequest()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "GetPhysicalPresenceRequest", parameters);
                uint Request = (uint)result.OutParameters["Request"].Value;
                return ((uint)result.ReturnValue.Value, Request);
            }
        }

        /// <summary>
        /// Invokes the GetPhysicalPresenceResponse method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, Request, Response out parameters.</returns>
        public (uint ReturnValue, uint Request, uint Response) GetPhysicalPresenceResponse()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "GetPhysicalPresenceResponse", parameters);
                uint Request = (uint)result.OutParameters["Request"].Value;
                uint Response = (uint)result.OutParameters["Response"].Value;
                return ((uint)result.ReturnValue.Value, Request, Response);
            }
        }

        /// <summary>
        /// Invokes the GetPhysicalPresenceTransition method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, Transition out parameters.</returns>
        public (uint ReturnValue, uint Transition) GetPhysicalPresenceTransition()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "GetPhysicalPresenceTransition", parameters);
                uint Transition = (uint)result.OutParameters["Transition"].Value;
                return ((uint)result.ReturnValue.Value, Transition);
            }
        }

        /// <summary>
        /// Invokes the GetSrkADThumbprint method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="srkPublicKeyModulus">Value for the SrkPublicKeyModulus input parameter.</param>
        /// <returns>A tuple containing the values for the ReturnValue, SrkADThumbprint out parameters.</returns>
        public (uint ReturnValue, byte[] SrkADThumbprint) GetSrkADThumbprint(
                    byte[] srkPublicKeyModulus)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("SrkPublicKeyModulus", srkPublicKeyModulus, CimType.UInt8Array, CimFlags.In));
                CimMethodResult result = session.InvokeMethod(this.instance, "GetSrkADThumbprint", parameters);
                byte[] SrkADThumbprint = (byte[])result.OutParameters["SrkADThumbprint"].Value;
                return ((uint)result.ReturnValue.Value, SrkADThumbprint);
            }
        }

        /// <summary>
        /// Invokes the GetSrkPublicKeyModulus method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, SrkPublicKeyModulus out parameters.</returns>
        public (uint ReturnValue, byte[] SrkPublicKeyModulus) GetSrkPublicKeyModulus()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "GetSrkPublicKeyModulus", parameters);
                byte[] SrkPublicKeyModulus = (byte[])result.OutParameters["SrkPublicKeyModulus"].Value;
                return ((uint)result.ReturnValue.Value, SrkPublicKeyModulus);
            }
        }

        /// <summary>
        /// Invokes the GetTcgLog method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, TcgLog out parameters.</returns>
        public (uint ReturnValue, byte[] TcgLog) GetTcgLog()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "GetTcgLog", parameters);
                byte[] TcgLog = (byte[])result.OutParameters["TcgLog"].Value;
                return ((uint)result.ReturnValue.Value, TcgLog);
            }
        }

        /// <summary>
        /// Invokes the ImportOwnerAuth method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="ownerAuth">Value for the OwnerAuth input parameter.</param>
        /// <returns>Unsigned 32-bit integer value returned from the method invocation.</returns>
        public uint ImportOwnerAuth(
                    string ownerAuth)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("OwnerAuth", ownerAuth, CimType.String, CimFlags.In));
                return (uint)session.InvokeMethod(this.instance, "ImportOwnerAuth", parameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Invokes the IsActivated method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, IsActivated out parameters.</returns>
        public (uint ReturnValue, bool IsActivated) IsActivated()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "IsActivated", parameters);
                bool IsActivated = (bool)result.OutParameters["IsActivated"].Value;
                return ((uint)result.ReturnValue.Value, IsActivated);
            }
        }

        /// <summary>
        /// Invokes the IsAutoProvisioningEnabled method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, IsAutoProvisioningEnabled out parameters.</returns>
        public (uint ReturnValue, bool IsAutoProvisioningEnabled) IsAutoProvisioningEnabled()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "IsAutoProvisioningEnabled", parameters);
                bool IsAutoProvisioningEnabled = (bool)result.OutParameters["IsAutoProvisioningEnabled"].Value;
                return ((uint)result.ReturnValue.Value, IsAutoProvisioningEnabled);
            }
        }

        /// <summary>
        /// Invokes the IsCommandBlocked method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="commandOrdinal">Value for the CommandOrdinal input parameter.</param>
        /// <returns>A tuple containing the values for the ReturnValue, IsCommandBlocked out parameters.</returns>
        public (uint ReturnValue, uint IsCommandBlocked) IsCommandBlocked(
                    uint commandOrdinal)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("CommandOrdinal", commandOrdinal, CimType.UInt32, CimFlags.In));
                CimMethodResult result = session.InvokeMethod(this.instance, "IsCommandBlocked", parameters);
                uint IsCommandBlocked = (uint)result.OutParameters["IsCommandBlocked"].Value;
                return ((uint)result.ReturnValue.Value, IsCommandBlocked);
            }
        }

        /// <summary>
        /// Invokes the IsCommandPresent method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="commandOrdinal">Value for the CommandOrdinal input parameter.</param>
        /// <returns>A tuple containing the values for the ReturnValue, IsCommandPresent out parameters.</returns>
        public (uint ReturnValue, bool IsCommandPresent) IsCommandPresent(
                    uint commandOrdinal)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("CommandOrdinal", commandOrdinal, CimType.UInt32, CimFlags.In));
                CimMethodResult result = session.InvokeMethod(this.instance, "IsCommandPresent", parameters);
                bool IsCommandPresent = (bool)result.OutParameters["IsCommandPresent"].Value;
                return ((uint)result.ReturnValue.Value, IsCommandPresent);
            }
        }

        /// <summary>
        /// Invokes the IsEnabled method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, IsEnabled out parameters.</returns>
        public (uint ReturnValue, bool IsEnabled) IsEnabled()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "IsEnabled", parameters);
                bool IsEnabled = (bool)result.OutParameters["IsEnabled"].Value;
                return ((uint)result.ReturnValue.Value, IsEnabled);
            }
        }

        /// <summary>
        /// Invokes the IsEndorsementKeyPairPresent method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, IsEndorsementKeyPairPresent out parameters.</returns>
        public (uint ReturnValue, bool IsEndorsementKeyPairPresent) IsEndorsementKeyPairPresent()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "IsEndorsementKeyPairPresent", parameters);
                bool IsEndorsementKeyPairPresent = (bool)result.OutParameters["IsEndorsementKeyPairPresent"].Value;
                return ((uint)result.ReturnValue.Value, IsEndorsementKeyPairPresent);
            }
        }

        /// <summary>
        /// Invokes the IsFIPS method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, IsFIPS out parameters.</returns>
        public (uint ReturnValue, bool IsFIPS) IsFIPS()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "IsFIPS", parameters);
                bool IsFIPS = (bool)result.OutParameters["IsFIPS"].Value;
                return ((uint)result.ReturnValue.Value, IsFIPS);
            }
        }

        /// <summary>
        /// Invokes the IsKeyAttestationCapable method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, TestResult out parameters.</returns>
        public (uint ReturnValue, uint TestResult) IsKeyAttestationCapable()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "IsKeyAttestationCapable", parameters);
                uint TestResult = (uint)result.OutParameters["TestResult"].Value;
                return ((uint)result.ReturnValue.Value, TestResult);
            }
        }

        /// <summary>
        /// Invokes the IsLockedOut method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, IsLockedOut out parameters.</returns>
        public (uint ReturnValue, bool IsLockedOut) IsLockedOut()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "IsLockedOut", parameters);
                bool IsLockedOut = (bool)result.OutParameters["IsLockedOut"].Value;
                return ((uint)result.ReturnValue.Value, IsLockedOut);
            }
        }

        /// <summary>
        /// Invokes the IsOwned method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, IsOwned out parameters.</returns>
        public (uint ReturnValue, bool IsOwned) IsOwned()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "IsOwned", parameters);
                bool IsOwned = (bool)result.OutParameters["IsOwned"].Value;
                return ((uint)result.ReturnValue.Value, IsOwned);
            }
        }

        /// <summary>
        /// Invokes the IsOwnerClearDisabled method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, IsOwnerClearDisabled out parameters.</returns>
        public (uint ReturnValue, bool IsOwnerClearDisabled) IsOwnerClearDisabled()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "IsOwnerClearDisabled", parameters);
                bool IsOwnerClearDisabled = (bool)result.OutParameters["IsOwnerClearDisabled"].Value;
                return ((uint)result.ReturnValue.Value, IsOwnerClearDisabled);
            }
        }

        /// <summary>
        /// Invokes the IsOwnershipAllowed method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, IsOwnershipAllowed out parameters.</returns>
        public (uint ReturnValue, bool IsOwnershipAllowed) IsOwnershipAllowed()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "IsOwnershipAllowed", parameters);
                bool IsOwnershipAllowed = (bool)result.OutParameters["IsOwnershipAllowed"].Value;
                return ((uint)result.ReturnValue.Value, IsOwnershipAllowed);
            }
        }

        /// <summary>
        /// Invokes the IsPhysicalClearDisabled method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, IsPhysicalClearDisabled out parameters.</returns>
        public (uint ReturnValue, bool IsPhysicalClearDisabled) IsPhysicalClearDisabled()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "IsPhysicalClearDisabled", parameters);
                bool IsPhysicalClearDisabled = (bool)result.OutParameters["IsPhysicalClearDisabled"].Value;
                return ((uint)result.ReturnValue.Value, IsPhysicalClearDisabled);
            }
        }

        /// <summary>
        /// Invokes the IsPhysicalPresenceHardwareEnabled method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, IsPhysicalPresenceHardwareEnabled out parameters.</returns>
        public (uint ReturnValue, bool IsPhysicalPresenceHardwareEnabled) IsPhysicalPresenceHardwareEnabled()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "IsPhysicalPresenceHardwareEnabled", parameters);
                bool IsPhysicalPresenceHardwareEnabled = (bool)result.OutParameters["IsPhysicalPresenceHardwareEnabled"].Value;
                return ((uint)result.ReturnValue.Value, IsPhysicalPresenceHardwareEnabled);
            }
        }

        /// <summary>
        /// Invokes the IsReady method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, IsReady out parameters.</returns>
        public (uint ReturnValue, bool IsReady) IsReady()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "IsReady", parameters);
                bool IsReady = (bool)result.OutParameters["IsReady"].Value;
                return ((uint)result.ReturnValue.Value, IsReady);
            }
        }

        /// <summary>
        /// Invokes the IsReadyInformation method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, Information, IsReady out parameters.</returns>
        public (uint ReturnValue, uint Information, bool IsReady) IsReadyInformation()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "IsReadyInformation", parameters);
                uint Information = (uint)result.OutParameters["Information"].Value;
                bool IsReady = (bool)result.OutParameters["IsReady"].Value;
                return ((uint)result.ReturnValue.Value, Information, IsReady);
            }
        }

        /// <summary>
        /// Invokes the IsSrkAuthCompatible method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, IsSrkAuthCompatible out parameters.</returns>
        public (uint ReturnValue, bool IsSrkAuthCompatible) IsSrkAuthCompatible()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "IsSrkAuthCompatible", parameters);
                bool IsSrkAuthCompatible = (bool)result.OutParameters["IsSrkAuthCompatible"].Value;
                return ((uint)result.ReturnValue.Value, IsSrkAuthCompatible);
            }
        }

        /// <summary>
        /// Invokes the OwnerAuthEscrowed method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="ownerAuth">Value for the OwnerAuth input parameter.</param>
        /// <returns>Unsigned 32-bit integer value returned from the method invocation.</returns>
        public uint OwnerAuthEscrowed(
                    string ownerAuth)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("OwnerAuth", ownerAuth, CimType.String, CimFlags.In));
                return (uint)session.InvokeMethod(this.instance, "OwnerAuthEscrowed", parameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Invokes the Provision method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="forceClear_Allowed">Value for the ForceClear_Allowed input parameter.</param>
        /// <param name="physicalPresencePrompts_Allowed">Value for the PhysicalPresencePrompts_Allowed input parameter.</param>
        /// <returns>A tuple containing the values for the ReturnValue, Information out parameters.</returns>
        public (uint ReturnValue, uint Information) Provision(
                    bool forceClear_Allowed,
                    bool physicalPresencePrompts_Allowed)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("ForceClear_Allowed", forceClear_Allowed, CimType.Boolean, CimFlags.In));
                parameters.Add(CimMethodParameter.Create("PhysicalPresencePrompts_Allowed", physicalPresencePrompts_Allowed, CimType.Boolean, CimFlags.In));
                CimMethodResult result = session.InvokeMethod(this.instance, "Provision", parameters);
                uint Information = (uint)result.OutParameters["Information"].Value;
                return ((uint)result.ReturnValue.Value, Information);
            }
        }

        /// <summary>
        /// Invokes the RemoveBlockedCommand method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="commandOrdinal">Value for the CommandOrdinal input parameter.</param>
        /// <returns>Unsigned 32-bit integer value returned from the method invocation.</returns>
        public uint RemoveBlockedCommand(
                    uint commandOrdinal)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("CommandOrdinal", commandOrdinal, CimType.UInt32, CimFlags.In));
                return (uint)session.InvokeMethod(this.instance, "RemoveBlockedCommand", parameters).ReturnValue.Value;
            }
        }

        public string ReportToConsole()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Invokes the ResetAuthLockOut method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="ownerAuth">Value for the OwnerAuth input parameter.</param>
        /// <returns>Unsigned 32-bit integer value returned from the method invocation.</returns>
        public uint ResetAuthLockOut(
                    string ownerAuth)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("OwnerAuth", ownerAuth, CimType.String, CimFlags.In));
                return (uint)session.InvokeMethod(this.instance, "ResetAuthLockOut", parameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Invokes the ResetSrkAuth method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="ownerAuth">Value for the OwnerAuth input parameter.</param>
        /// <returns>Unsigned 32-bit integer value returned from the method invocation.</returns>
        public uint ResetSrkAuth(
                    string ownerAuth)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("OwnerAuth", ownerAuth, CimType.String, CimFlags.In));
                return (uint)session.InvokeMethod(this.instance, "ResetSrkAuth", parameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Invokes the SelfTest method of the target Win32_Tpm instance.
        /// </summary>
        /// <returns>A tuple containing the values for the ReturnValue, SelfTestResult out parameters.</returns>
        public (uint ReturnValue, byte[] SelfTestResult) SelfTest()
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                CimMethodResult result = session.InvokeMethod(this.instance, "SelfTest", parameters);
                byte[] SelfTestResult = (byte[])result.OutParameters["SelfTestResult"].Value;
                return ((uint)result.ReturnValue.Value, SelfTestResult);
            }
        }

        /// <summary>
        /// Invokes the SetPhysicalPresenceRequest method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="request">Value for the Request input parameter.</param>
        /// <param name="requestParameter">Value for the RequestParameter input parameter.</param>
        /// <returns>Unsigned 32-bit integer value returned from the method invocation.</returns>
        public uint SetPhysicalPresenceRequest(
                    uint request,
                    uint requestParameter)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("Request", request, CimType.UInt32, CimFlags.In));
                parameters.Add(CimMethodParameter.Create("RequestParameter", requestParameter, CimType.UInt32, CimFlags.In));
                return (uint)session.InvokeMethod(this.instance, "SetPhysicalPresenceRequest", parameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Invokes the TakeOwnership method of the target Win32_Tpm instance.
        /// </summary>
        /// <param name="ownerAuth">Value for the OwnerAuth input parameter.</param>
        /// <returns>Unsigned 32-bit integer value returned from the method invocation.</returns>
        public uint TakeOwnership(
                    string ownerAuth)
        {
            using (CimSession session = CimSession.Create(null))
            {
                CimMethodParametersCollection parameters = new CimMethodParametersCollection();
                parameters.Add(CimMethodParameter.Create("OwnerAuth", ownerAuth, CimType.String, CimFlags.In));
                return (uint)session.InvokeMethod(this.instance, "TakeOwnership", parameters).ReturnValue.Value;
            }
        }
    }
}
