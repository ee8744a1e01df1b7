/*
 * Wraps one CIM instance of the Win32_EncryptableVolume class named in ReportToConsole and turns
 * each of that class's WMI methods into a C# method. Each of those calls opens its own CimSession
 * to the local computer and packs the arguments as In parameters into a
 * CimMethodParametersCollection. It then invokes the method of the same name on the stored
 * instance and unboxes the return code and any out parameters into a uint or a tuple. Every tuple
 * puts the return code first. Only the CimInstance lasts between calls. The settable properties
 * are never filled from the instance here, and DisableKeyProtectors and ReportToConsole are the
 * only members that read them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Management.Infrastructure;
using Microsoft.Management.Infrastructure.Generic;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.Models
{
    /// <summary>
    /// Excluded from coverage measurement. Each method's behaviour comes from the CIM provider it
    /// calls, not from logic in this class.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EncryptableVolume : IEncryptableVolume
    {
        /// <summary>
        /// The CIM instance that every InvokeMethod call receives. It is assigned once in the
        /// constructor and never replaced, so all calls on one object go to the same WMI object.
        /// The C# properties below play no part in that targeting.
        /// </summary>
        readonly CimInstance instance;
    
        /// <summary>
        /// Internal, so only code in this assembly can wrap an instance. No null check is made: a
        /// null instance is stored as is and passed to InvokeMethod on every later call.
        /// </summary>
        internal EncryptableVolume(CimInstance instance)
        {
            this.instance = instance;
        }
    
        /// <summary>
        /// These are plain auto-properties. Nothing in this class copies them from the CIM instance
        /// or refreshes them after a call such as Encrypt or Decrypt, so they hold whatever the
        /// creator assigned. Use the Get… methods for the provider's current values.
        /// </summary>
        public uint ConversionStatus { get; set; }
        public string DeviceID { get; set; }
        public string DriveLetter { get; set; }
        public uint EncryptionMethod { get; set; }
        public Boolean IsVolumeInitializedForProtection { get; set; }
        public string PersistentVolumeID { get; set; }
        /// <summary>
        /// Not updated by GetProtectionStatus. That method returns the live value in its tuple
        /// instead, so this property and the provider's answer can differ.
        /// </summary>
        public uint ProtectionStatus { get; set; }
        /// <summary>
        /// Read by DisableKeyProtectors to decide whether DisableCount is sent. As a uint it
        /// defaults to 0 when the creator never assigns it.
        /// </summary>
        public uint VolumeType { get; set; }
        
        /// <returns>ConversionStatus; EncryptionFlags; EncryptionPercentage; WipingPercentage; WipingStatus</returns>
        public (uint, uint, uint, uint, uint, uint) GetConversionStatus(uint precisionFactor)
        {
            // Every method that calls the provider opens a session like this one, with a null
            // computer name meaning the local computer. The using block disposes it as soon as the
            // result has been read, so no session is cached or shared between calls.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    // PrecisionFactor is the only input and is passed through unchanged as UInt32.
                    // Each parameter in this class is flagged In only, because out values are read
                    // from the method result rather than from this collection.
                    parameters.Add(CimMethodParameter.Create("PrecisionFactor", precisionFactor, CimType.UInt32, CimFlags.In));
    
                // InvokeMethod runs synchronously and returns a result holding the return value
                // and a collection of out parameters keyed by name. No exception is caught
                // anywhere in this class, so any failure from session creation, the invoke or a
                // cast reaches the caller.
                var result = cimSession.InvokeMethod(this.instance, "GetConversionStatus", parameters);
                // Each uint out value is unboxed with a direct cast. A null value throws
                // NullReferenceException and a value boxed as another type throws
                // InvalidCastException.
                uint conversionStatus = (uint)result.OutParameters["ConversionStatus"].Value;
                uint encryptionFlags = (uint)result.OutParameters["EncryptionFlags"].Value;
                uint encryptionPercentage = (uint)result.OutParameters["EncryptionPercentage"].Value;
                uint wipingPercentage = (uint)result.OutParameters["WipingPercentage"].Value;
                uint wipingStatus = (uint)result.OutParameters["WipingStatus"].Value;
                // The resulting tuple has six elements: the return code, then ConversionStatus,
                // EncryptionFlags, EncryptionPercentage, WipingPercentage and WipingStatus in that
                // order.
                return ((uint)result.ReturnValue.Value, conversionStatus, encryptionFlags, encryptionPercentage, wipingPercentage, wipingStatus);
            }
        }
    
        /// <returns>TestError; TestStatus</returns>
        public (uint, uint, uint) GetHardwareTestStatus()
        {
            // Sends an empty parameter collection and reads two uint out values. The tuple is
            // (return code, TestError, TestStatus).
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                var result = cimSession.InvokeMethod(this.instance, "GetHardwareTestStatus", parameters);
                uint testError = (uint)result.OutParameters["TestError"].Value;
                uint testStatus = (uint)result.OutParameters["TestStatus"].Value;
                return ((uint)result.ReturnValue.Value, testError, testStatus);
            }
        }
    
        /// <returns>LockStatus</returns>
        public (uint, uint) GetLockStatus()
        {
            using (var cimSession = CimSession.Create(null))
            {
                    // An empty collection, not null, is handed to InvokeMethod. Every method here
                    // that takes no input does the same.
                    var parameters = new CimMethodParametersCollection();
    
                var result = cimSession.InvokeMethod(this.instance, "GetLockStatus", parameters);
                // LockStatus is read at the moment of the call, and no field keeps it. Call again
                // to see a later state.
                uint lockStatus = (uint)result.OutParameters["LockStatus"].Value;
                return ((uint)result.ReturnValue.Value, lockStatus);
            }
        }
    
        /// <returns>ProtectionStatus</returns>
        public (uint, uint) GetProtectionStatus()
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                // Invokes GetProtectionStatus live. The returned value goes only into the tuple
                // and is not written back to the ProtectionStatus property.
                var result = cimSession.InvokeMethod(this.instance, "GetProtectionStatus", parameters);
                uint protectionStatus = (uint)result.OutParameters["ProtectionStatus"].Value;
                return ((uint)result.ReturnValue.Value, protectionStatus);
            }
        }
    
        /// <returns>SuspendCount</returns>
        public (uint, uint) GetSuspendCount()
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                var result = cimSession.InvokeMethod(this.instance, "GetSuspendCount", parameters);
                // SuspendCount is unboxed as uint, so a missing or null out value throws instead
                // of yielding zero.
                uint suspendCount = (uint)result.OutParameters["SuspendCount"].Value;
                return ((uint)result.ReturnValue.Value, suspendCount);
            }
        }
    
        /// <returns>HardwareEncryptionStatus</returns>
        public (uint, uint) GetHardwareEncryptionStatus()
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                // Same no-argument pattern: the tuple is (return code, HardwareEncryptionStatus),
                // both unboxed as uint.
                var result = cimSession.InvokeMethod(this.instance, "GetHardwareEncryptionStatus", parameters);
                uint hardwareEncryptionStatus = (uint)result.OutParameters["HardwareEncryptionStatus"].Value;
                return ((uint)result.ReturnValue.Value, hardwareEncryptionStatus);
            }
        }
    
        /// <summary>
        /// Passes both inputs straight through as UInt32 with no range check. Only the return code
        /// comes back, so the EncryptionMethod and ConversionStatus properties keep their old
        /// values.
        /// </summary>
        public uint Encrypt(uint encryptionFlags, uint encryptionMethod)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("EncryptionFlags", encryptionFlags, CimType.UInt32, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("EncryptionMethod", encryptionMethod, CimType.UInt32, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "Encrypt", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// Takes the same two inputs as Encrypt and sends them under the same names. Only the
        /// invoked method name differs, and the return code is the only result.
        /// </summary>
        public uint EncryptAfterHardwareTest(uint encryptionFlags, uint encryptionMethod)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("EncryptionFlags", encryptionFlags, CimType.UInt32, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("EncryptionMethod", encryptionMethod, CimType.UInt32, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "EncryptAfterHardwareTest", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <returns>EncryptionMethod; EncryptionMethodFlags; SelfEncryptionDriveEncryptionMethod</returns>
        public (uint, uint, uint, string) GetEncryptionMethod()
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                // Reads three out values of two types. The two uint values throw when null, but
                // SelfEncryptionDriveEncryptionMethod is cast to string, so a null out value
                // passes through as null.
                var result = cimSession.InvokeMethod(this.instance, "GetEncryptionMethod", parameters);
                uint encryptionMethod = (uint)result.OutParameters["EncryptionMethod"].Value;
                uint encryptionMethodFlags = (uint)result.OutParameters["EncryptionMethodFlags"].Value;
                string selfEncryptionDriveEncryptionMethod = (string)result.OutParameters["SelfEncryptionDriveEncryptionMethod"].Value;
                return ((uint)result.ReturnValue.Value, encryptionMethod, encryptionMethodFlags, selfEncryptionDriveEncryptionMethod);
            }
        }
    
        /// <summary>
        /// Takes no arguments and returns only the return code. No property is refreshed
        /// afterwards.
        /// </summary>
        public uint Decrypt()
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                var result = cimSession.InvokeMethod(this.instance, "Decrypt", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// Sends no parameters. Whether a conversion is currently paused is tracked by the
        /// provider, not by this class, so calling this twice makes two identical requests.
        /// </summary>
        public uint PauseConversion()
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                var result = cimSession.InvokeMethod(this.instance, "PauseConversion", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// Counterpart of PauseConversion: empty parameters and return code only.
        /// </summary>
        public uint ResumeConversion()
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                var result = cimSession.InvokeMethod(this.instance, "ResumeConversion", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <returns>VolumeKeyProtectorID</returns>
        public (uint, string) ProtectKeyWithTPM(string friendlyName, byte[] platformValidationProfile)
        {
            // Sends FriendlyName as a string and PlatformValidationProfile as bytes, then returns
            // (return code, VolumeKeyProtectorID). That ID is the key that EnableAutoUnlock,
            // DeleteKeyProtector and the GetKeyProtector… methods take as input.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("FriendlyName", friendlyName, CimType.String, CimFlags.In));
                    // A byte[] is sent as CimType.UInt8Array. The same mapping is used for every
                    // byte array input in this class.
                    parameters.Add(CimMethodParameter.Create("PlatformValidationProfile", platformValidationProfile, CimType.UInt8Array, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "ProtectKeyWithTPM", parameters);
                string volumeKeyProtectorID = (string)result.OutParameters["VolumeKeyProtectorID"].Value;
                return ((uint)result.ReturnValue.Value, volumeKeyProtectorID);
            }
        }
    
        /// <returns>VolumeKeyProtectorID</returns>
        public (uint, string) ProtectKeyWithExternalKey(byte[] externalKey, string friendlyName)
        {
            // ExternalKey is added before FriendlyName here, while other methods add FriendlyName
            // first. The collection is keyed by name, so the order of Add calls does not change
            // which value fills which parameter.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("ExternalKey", externalKey, CimType.UInt8Array, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("FriendlyName", friendlyName, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "ProtectKeyWithExternalKey", parameters);
                string volumeKeyProtectorID = (string)result.OutParameters["VolumeKeyProtectorID"].Value;
                return ((uint)result.ReturnValue.Value, volumeKeyProtectorID);
            }
        }
    
        /// <returns>VolumeKeyProtectorID</returns>
        public (uint, string) ProtectKeyWithNumericalPassword(string friendlyName, string numericalPassword)
        {
            // Both inputs are strings. The numerical password is sent exactly as given, with no
            // format check in this class, and the new protector ID is returned second.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("FriendlyName", friendlyName, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("NumericalPassword", numericalPassword, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "ProtectKeyWithNumericalPassword", parameters);
                string volumeKeyProtectorID = (string)result.OutParameters["VolumeKeyProtectorID"].Value;
                return ((uint)result.ReturnValue.Value, volumeKeyProtectorID);
            }
        }
    
        /// <returns>VolumeKeyProtectorID</returns>
        public (uint, string) ProtectKeyWithTPMAndPIN(string friendlyName, string pIN, byte[] platformValidationProfile)
        {
            // Adds three inputs: FriendlyName and PIN as strings and the validation profile as
            // bytes. The pIN argument is sent under the CIM name PIN.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("FriendlyName", friendlyName, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("PIN", pIN, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("PlatformValidationProfile", platformValidationProfile, CimType.UInt8Array, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "ProtectKeyWithTPMAndPIN", parameters);
                string volumeKeyProtectorID = (string)result.OutParameters["VolumeKeyProtectorID"].Value;
                return ((uint)result.ReturnValue.Value, volumeKeyProtectorID);
            }
        }
    
        /// <returns>VolumeKeyProtectorID</returns>
        public (uint, string) ProtectKeyWithTPMAndStartupKey(byte[] externalKey, string friendlyName, byte[] platformValidationProfile)
        {
            // Combines the ExternalKey bytes with a platform validation profile, both sent as
            // UInt8Array. The result tuple has the same (code, protector ID) shape as the other
            // ProtectKeyWith… methods.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("ExternalKey", externalKey, CimType.UInt8Array, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("FriendlyName", friendlyName, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("PlatformValidationProfile", platformValidationProfile, CimType.UInt8Array, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "ProtectKeyWithTPMAndStartupKey", parameters);
                string volumeKeyProtectorID = (string)result.OutParameters["VolumeKeyProtectorID"].Value;
                return ((uint)result.ReturnValue.Value, volumeKeyProtectorID);
            }
        }
    
        /// <returns>VolumeKeyProtectorID</returns>
        public (uint, string) ProtectKeyWithTPMAndPINAndStartupKey(byte[] externalKey, string friendlyName, string pIN, byte[] platformValidationProfile)
        {
            // The protector call with the most inputs, four In parameters. No argument is
            // validated before the invoke, so nulls or empty arrays reach the provider unchanged.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("ExternalKey", externalKey, CimType.UInt8Array, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("FriendlyName", friendlyName, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("PIN", pIN, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("PlatformValidationProfile", platformValidationProfile, CimType.UInt8Array, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "ProtectKeyWithTPMAndPINAndStartupKey", parameters);
                string volumeKeyProtectorID = (string)result.OutParameters["VolumeKeyProtectorID"].Value;
                return ((uint)result.ReturnValue.Value, volumeKeyProtectorID);
            }
        }
    
        /// <returns>VolumeKeyProtectorID</returns>
        public (uint, string) ProtectKeyWithCertificateFile(string friendlyName, string pathWithFileName)
        {
            // PathWithFileName is only a string to this class. It is opened by the provider, so it
            // is resolved on the local computer this session targets.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("FriendlyName", friendlyName, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("PathWithFileName", pathWithFileName, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "ProtectKeyWithCertificateFile", parameters);
                string volumeKeyProtectorID = (string)result.OutParameters["VolumeKeyProtectorID"].Value;
                return ((uint)result.ReturnValue.Value, volumeKeyProtectorID);
            }
        }
    
        /// <returns>VolumeKeyProtectorID</returns>
        public (uint, string) ProtectKeyWithCertificateThumbprint(string certThumbprint, string friendlyName)
        {
            // Takes a thumbprint string rather than a file path. Otherwise it matches
            // ProtectKeyWithCertificateFile: two string inputs and the new protector ID returned
            // as a string that may be null.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("CertThumbprint", certThumbprint, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("FriendlyName", friendlyName, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "ProtectKeyWithCertificateThumbprint", parameters);
                string volumeKeyProtectorID = (string)result.OutParameters["VolumeKeyProtectorID"].Value;
                return ((uint)result.ReturnValue.Value, volumeKeyProtectorID);
            }
        }
    
        /// <returns>VolumeKeyProtectorID</returns>
        public (uint, string) ProtectKeyWithPassPhrase(string friendlyName, string passPhrase)
        {
            // Sends FriendlyName and PassPhrase as strings. ChangePassPhrase later needs the ID
            // returned here to change the passphrase.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("FriendlyName", friendlyName, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("PassPhrase", passPhrase, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "ProtectKeyWithPassPhrase", parameters);
                string volumeKeyProtectorID = (string)result.OutParameters["VolumeKeyProtectorID"].Value;
                return ((uint)result.ReturnValue.Value, volumeKeyProtectorID);
            }
        }
    
        /// <returns>VolumeKeyProtectorID</returns>
        public (uint, string) ProtectKeyWithAdSid(uint flags, string friendlyName, string sidString)
        {
            // Flags goes as UInt32 alongside FriendlyName and SidString. Like the other protector
            // calls, it yields (return code, VolumeKeyProtectorID).
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("Flags", flags, CimType.UInt32, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("FriendlyName", friendlyName, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("SidString", sidString, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "ProtectKeyWithAdSid", parameters);
                string volumeKeyProtectorID = (string)result.OutParameters["VolumeKeyProtectorID"].Value;
                return ((uint)result.ReturnValue.Value, volumeKeyProtectorID);
            }
        }
    
        /// <summary>
        /// Takes one protector ID, such as one returned by a ProtectKeyWith… call, and returns only
        /// the code. IsAutoUnlockEnabled reports the resulting state.
        /// </summary>
        public uint EnableAutoUnlock(string volumeKeyProtectorID)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "EnableAutoUnlock", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// Sends no ID. Compare EnableAutoUnlock, which names the protector to use.
        /// </summary>
        public uint DisableAutoUnlock()
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                var result = cimSession.InvokeMethod(this.instance, "DisableAutoUnlock", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <returns>IsAutoUnlockEnabled; VolumeKeyProtectorID</returns>
        public (uint, Boolean, string) IsAutoUnlockEnabled()
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                // Returns three values: the code, a Boolean and a protector ID. The Boolean is
                // unboxed and throws if null, while the string ID may come back null without an
                // error.
                var result = cimSession.InvokeMethod(this.instance, "IsAutoUnlockEnabled", parameters);
                Boolean isAutoUnlockEnabled = (Boolean)result.OutParameters["IsAutoUnlockEnabled"].Value;
                string volumeKeyProtectorID = (string)result.OutParameters["VolumeKeyProtectorID"].Value;
                return ((uint)result.ReturnValue.Value, isAutoUnlockEnabled, volumeKeyProtectorID);
            }
        }
    
        /// <summary>
        /// Empty-parameter call that returns only the code. It needs no protector ID, unlike most
        /// key-related methods here.
        /// </summary>
        public uint ClearAllAutoUnlockKeys()
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                var result = cimSession.InvokeMethod(this.instance, "ClearAllAutoUnlockKeys", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <returns>IsAutoUnlockKeyStored</returns>
        public (uint, Boolean) IsAutoUnlockKeyStored()
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                // IsAutoUnlockKeyStored is unboxed as Boolean, so a null out value throws rather
                // than reading as false.
                var result = cimSession.InvokeMethod(this.instance, "IsAutoUnlockKeyStored", parameters);
                Boolean isAutoUnlockKeyStored = (Boolean)result.OutParameters["IsAutoUnlockKeyStored"].Value;
                return ((uint)result.ReturnValue.Value, isAutoUnlockKeyStored);
            }
        }
    
        /// <summary>
        /// Path is added before the protector ID, and both are strings. The provider writes the
        /// file, not this process, so the path is interpreted on the local computer.
        /// </summary>
        public uint SaveExternalKeyToFile(string path, string volumeKeyProtectorID)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("Path", path, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "SaveExternalKeyToFile", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <returns>FileName</returns>
        public (uint, string) GetExternalKeyFileName(string volumeKeyProtectorID)
        {
            // Returns (return code, FileName) for the given protector ID. The name is cast to
            // string and may be null.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "GetExternalKeyFileName", parameters);
                string fileName = (string)result.OutParameters["FileName"].Value;
                return ((uint)result.ReturnValue.Value, fileName);
            }
        }
    
        /// <returns>ExternalKey</returns>
        public (uint, byte[]) GetExternalKeyFromFile(string pathWithFileName)
        {
            // The provider reads the file at the given path. The key bytes are cast directly from
            // the out parameter to byte[] and returned as produced.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("PathWithFileName", pathWithFileName, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "GetExternalKeyFromFile", parameters);
                byte[] externalKey = (byte[])result.OutParameters["ExternalKey"].Value;
                return ((uint)result.ReturnValue.Value, externalKey);
            }
        }
    
        /// <returns>VolumeKeyProtectorID</returns>
        public (uint, string[]) GetKeyProtectors(uint keyProtectorType)
        {
            // Returns all protector IDs of the requested type as one string array. Casting a null
            // out value to string[] gives null rather than an empty array, so check before
            // iterating.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("KeyProtectorType", keyProtectorType, CimType.UInt32, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "GetKeyProtectors", parameters);
                string[] volumeKeyProtectorID = (string[])result.OutParameters["VolumeKeyProtectorID"].Value;
                return ((uint)result.ReturnValue.Value, volumeKeyProtectorID);
            }
        }
    
        /// <summary>
        /// Returns only the code. Whether the count argument is sent at all depends on the
        /// VolumeType property, not on the value passed.
        /// </summary>
        public uint DisableKeyProtectors(uint disableCount)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    // DisableCount is added only when VolumeType is 0. Example: with VolumeType at
                    // its default of 0 and disableCount 2, the provider receives DisableCount = 2.
                    // With VolumeType set to 1, the same call sends an empty collection and
                    // disableCount is ignored.
                    if(this.VolumeType == 0)
                        parameters.Add(CimMethodParameter.Create("DisableCount", disableCount, CimType.UInt32, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "DisableKeyProtectors", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// Sends no parameters and returns only the code. It is the counterpart of
        /// DisableKeyProtectors but has no VolumeType check.
        /// </summary>
        public uint EnableKeyProtectors()
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                var result = cimSession.InvokeMethod(this.instance, "EnableKeyProtectors", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// Sends a single VolumeKeyProtectorID. Compare DeleteKeyProtectors below, which sends no
        /// ID at all.
        /// </summary>
        public uint DeleteKeyProtector(string volumeKeyProtectorID)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "DeleteKeyProtector", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// Empty-parameter variant of DeleteKeyProtector that names no protector. Only the return
        /// code comes back.
        /// </summary>
        public uint DeleteKeyProtectors()
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                var result = cimSession.InvokeMethod(this.instance, "DeleteKeyProtectors", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// The numerical password is passed as typed. IsNumericalPasswordValid can check it first
        /// with the same string input.
        /// </summary>
        public uint UnlockWithNumericalPassword(string numericalPassword)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("NumericalPassword", numericalPassword, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "UnlockWithNumericalPassword", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// The key bytes can come from GetExternalKeyFromFile or GetKeyProtectorExternalKey. They
        /// are passed unchanged as UInt8Array.
        /// </summary>
        public uint UnlockWithExternalKey(byte[] externalKey)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("ExternalKey", externalKey, CimType.UInt8Array, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "UnlockWithExternalKey", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// The second parameter is sent under the CIM name Pin, unlike PIN in the protector
        /// methods. Each name is sent exactly as written.
        /// </summary>
        public uint UnlockWithCertificateFile(string pathWithFileName, string pin)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("PathWithFileName", pathWithFileName, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("Pin", pin, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "UnlockWithCertificateFile", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// Same shape as UnlockWithCertificateFile, but identifies the certificate by thumbprint.
        /// The Pin string is sent alongside it.
        /// </summary>
        public uint UnlockWithCertificateThumbprint(string certThumbprint, string pin)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("CertThumbprint", certThumbprint, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("Pin", pin, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "UnlockWithCertificateThumbprint", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// One string input and return code only. The passphrase is the same kind of value given to
        /// ProtectKeyWithPassPhrase.
        /// </summary>
        public uint UnlockWithPassPhrase(string passPhrase)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("PassPhrase", passPhrase, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "UnlockWithPassPhrase", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// Sends SidString alone. ProtectKeyWithAdSid also sends Flags and a FriendlyName.
        /// </summary>
        public uint UnlockWithAdSid(string sidString)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("SidString", sidString, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "UnlockWithAdSid", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// ForceDismount is the only Boolean input in the class and is sent as CimType.Boolean.
        /// </summary>
        public uint Lock(Boolean forceDismount)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("ForceDismount", forceDismount, CimType.Boolean, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "Lock", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <returns>IsNumericalPasswordValid</returns>
        public (uint, Boolean) IsNumericalPasswordValid(string numericalPassword)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("NumericalPassword", numericalPassword, CimType.String, CimFlags.In));
    
                // Asks the provider to check the string and returns (code, result). The Boolean is
                // unboxed, so a null answer throws.
                var result = cimSession.InvokeMethod(this.instance, "IsNumericalPasswordValid", parameters);
                Boolean isNumericalPasswordValid = (Boolean)result.OutParameters["IsNumericalPasswordValid"].Value;
                return ((uint)result.ReturnValue.Value, isNumericalPasswordValid);
            }
        }
    
        /// <returns>IsKeyProtectorAvailable</returns>
        public (uint, Boolean) IsKeyProtectorAvailable(uint keyProtectorType)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("KeyProtectorType", keyProtectorType, CimType.UInt32, CimFlags.In));
    
                // keyProtectorType is sent as UInt32 unchanged, and the Boolean answer is unboxed
                // like the other Is… methods.
                var result = cimSession.InvokeMethod(this.instance, "IsKeyProtectorAvailable", parameters);
                Boolean isKeyProtectorAvailable = (Boolean)result.OutParameters["IsKeyProtectorAvailable"].Value;
                return ((uint)result.ReturnValue.Value, isKeyProtectorAvailable);
            }
        }
    
        /// <returns>KeyProtectorType</returns>
        public (uint, uint) GetKeyProtectorType(string volumeKeyProtectorID)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                // Returns (return code, KeyProtectorType) for one protector ID. The type can then
                // be passed to GetKeyProtectors or IsKeyProtectorAvailable.
                var result = cimSession.InvokeMethod(this.instance, "GetKeyProtectorType", parameters);
                uint keyProtectorType = (uint)result.OutParameters["KeyProtectorType"].Value;
                return ((uint)result.ReturnValue.Value, keyProtectorType);
            }
        }
    
        /// <returns>FriendlyName</returns>
        public (uint, string) GetKeyProtectorFriendlyName(string volumeKeyProtectorID)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                // Returns (return code, FriendlyName), the name supplied when the protector was
                // created by a ProtectKeyWith… call.
                var result = cimSession.InvokeMethod(this.instance, "GetKeyProtectorFriendlyName", parameters);
                string friendlyName = (string)result.OutParameters["FriendlyName"].Value;
                return ((uint)result.ReturnValue.Value, friendlyName);
            }
        }
    
        /// <returns>ExternalKey</returns>
        public (uint, byte[]) GetKeyProtectorExternalKey(string volumeKeyProtectorID)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                // Returns the key bytes held for one protector, cast directly to byte[]. These are
                // the bytes UnlockWithExternalKey accepts.
                var result = cimSession.InvokeMethod(this.instance, "GetKeyProtectorExternalKey", parameters);
                byte[] externalKey = (byte[])result.OutParameters["ExternalKey"].Value;
                return ((uint)result.ReturnValue.Value, externalKey);
            }
        }
    
        /// <returns>NumericalPassword</returns>
        public (uint, string) GetKeyProtectorNumericalPassword(string volumeKeyProtectorID)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                // Returns the numerical password string for one protector ID. It is cast to
                // string, so a null out value stays null.
                var result = cimSession.InvokeMethod(this.instance, "GetKeyProtectorNumericalPassword", parameters);
                string numericalPassword = (string)result.OutParameters["NumericalPassword"].Value;
                return ((uint)result.ReturnValue.Value, numericalPassword);
            }
        }
    
        /// <returns>PlatformValidationProfile</returns>
        public (uint, byte[]) GetKeyProtectorPlatformValidationProfile(string volumeKeyProtectorID)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                // Returns the profile bytes for one protector. The ProtectKeyWithTPM… methods take
                // the same kind of byte array as input.
                var result = cimSession.InvokeMethod(this.instance, "GetKeyProtectorPlatformValidationProfile", parameters);
                byte[] platformValidationProfile = (byte[])result.OutParameters["PlatformValidationProfile"].Value;
                return ((uint)result.ReturnValue.Value, platformValidationProfile);
            }
        }
    
        /// <returns>CertThumbprint; CertType; PublicKey</returns>
        public (uint, string, uint, byte[]) GetKeyProtectorCertificate(string volumeKeyProtectorID)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                // Reads three out values of different types: a string thumbprint, a uint CertType
                // and byte[] PublicKey. Only the uint unbox throws on a null value.
                var result = cimSession.InvokeMethod(this.instance, "GetKeyProtectorCertificate", parameters);
                string certThumbprint = (string)result.OutParameters["CertThumbprint"].Value;
                uint certType = (uint)result.OutParameters["CertType"].Value;
                byte[] publicKey = (byte[])result.OutParameters["PublicKey"].Value;
                return ((uint)result.ReturnValue.Value, certThumbprint, certType, publicKey);
            }
        }
    
        /// <returns>Flags; SidString</returns>
        public (uint, uint, string) GetKeyProtectorAdSidInformation(string volumeKeyProtectorID)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                // Returns (code, Flags, SidString). These are the same two values
                // ProtectKeyWithAdSid takes, other than its FriendlyName.
                var result = cimSession.InvokeMethod(this.instance, "GetKeyProtectorAdSidInformation", parameters);
                uint flags = (uint)result.OutParameters["Flags"].Value;
                string sidString = (string)result.OutParameters["SidString"].Value;
                return ((uint)result.ReturnValue.Value, flags, sidString);
            }
        }
    
        /// <returns>KeyPackage</returns>
        public (uint, byte[]) GetKeyPackage(string volumeKeyProtectorID)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                // Returns the KeyPackage bytes for the given protector ID, cast directly to
                // byte[].
                var result = cimSession.InvokeMethod(this.instance, "GetKeyPackage", parameters);
                byte[] keyPackage = (byte[])result.OutParameters["KeyPackage"].Value;
                return ((uint)result.ReturnValue.Value, keyPackage);
            }
        }
    
        /// <summary>
        /// Sends one protector ID and returns only the code. Any upload is done by the provider,
        /// not by this class.
        /// </summary>
        public uint BackupRecoveryInformationToActiveDirectory(string volumeKeyProtectorID)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "BackupRecoveryInformationToActiveDirectory", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <returns>NewProtectorID</returns>
        public (uint, string) ChangePassPhrase(string newPassPhrase, string volumeKeyProtectorID)
        {
            // The returned string is read from NewProtectorID, not echoed from the input. Use it
            // for later calls on the changed protector.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("NewPassPhrase", newPassPhrase, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "ChangePassPhrase", parameters);
                string newProtectorID = (string)result.OutParameters["NewProtectorID"].Value;
                return ((uint)result.ReturnValue.Value, newProtectorID);
            }
        }
    
        /// <summary>
        /// Unlike ChangePassPhrase and ChangeExternalKey, this reads no out parameter and returns
        /// only the code.
        /// </summary>
        public uint ChangePIN(string newPIN, string volumeKeyProtectorID)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("NewPIN", newPIN, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "ChangePIN", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <returns>NewVolumeKeyProtectorID</returns>
        public (uint, string) ChangeExternalKey(byte[] externalKey, string volumeKeyProtectorID)
        {
            // ExternalKey bytes and the old protector ID go in, and NewVolumeKeyProtectorID comes
            // back second in the tuple.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("ExternalKey", externalKey, CimType.UInt8Array, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "ChangeExternalKey", parameters);
                string newVolumeKeyProtectorID = (string)result.OutParameters["NewVolumeKeyProtectorID"].Value;
                return ((uint)result.ReturnValue.Value, newVolumeKeyProtectorID);
            }
        }
    
        /// <summary>
        /// DiscoveryVolumeType is sent as a string and ForceEncryptionType as UInt32, both
        /// unchecked.
        /// </summary>
        public uint PrepareVolume(string discoveryVolumeType, uint forceEncryptionType)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("DiscoveryVolumeType", discoveryVolumeType, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("ForceEncryptionType", forceEncryptionType, CimType.UInt32, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "PrepareVolume", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// Takes the same DiscoveryVolumeType string as PrepareVolume, but its second UInt32 is
        /// sent as InitializationFlags instead of ForceEncryptionType.
        /// </summary>
        public uint PrepareVolumeEx(string discoveryVolumeType, uint initializationFlags)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("DiscoveryVolumeType", discoveryVolumeType, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("InitializationFlags", initializationFlags, CimType.UInt32, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "PrepareVolumeEx", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <returns>IdentificationField</returns>
        public (uint, string) GetIdentificationField()
        {
            // Returns (code, IdentificationField). SetIdentificationField below writes the same
            // value.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                var result = cimSession.InvokeMethod(this.instance, "GetIdentificationField", parameters);
                string identificationField = (string)result.OutParameters["IdentificationField"].Value;
                return ((uint)result.ReturnValue.Value, identificationField);
            }
        }
    
        /// <summary>
        /// One string input and return code only. GetIdentificationField reads the value back.
        /// </summary>
        public uint SetIdentificationField(string identificationField)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("IdentificationField", identificationField, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "SetIdentificationField", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <returns>Version</returns>
        public (uint, uint) GetVersion()
        {
            // Returns (code, Version), both unboxed as uint.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                var result = cimSession.InvokeMethod(this.instance, "GetVersion", parameters);
                uint version = (uint)result.OutParameters["Version"].Value;
                return ((uint)result.ReturnValue.Value, version);
            }
        }
    
        /// <summary>
        /// Empty-parameter call that returns only the code. GetVersion can be called afterwards to
        /// see the reported version.
        /// </summary>
        public uint UpgradeVolume()
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                var result = cimSession.InvokeMethod(this.instance, "UpgradeVolume", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <returns>CertThumbprint</returns>
        public (uint, string[]) FindValidCertificates()
        {
            // Returns thumbprints as a string array, which is null rather than empty if the out
            // value is null.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                var result = cimSession.InvokeMethod(this.instance, "FindValidCertificates", parameters);
                string[] certThumbprint = (string[])result.OutParameters["CertThumbprint"].Value;
                return ((uint)result.ReturnValue.Value, certThumbprint);
            }
        }
    
        /// <returns>BindingState</returns>
        public (uint, uint) GetSecureBootBindingState()
        {
            // Returns (code, BindingState), both unboxed as uint from the result.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
    
                var result = cimSession.InvokeMethod(this.instance, "GetSecureBootBindingState", parameters);
                uint bindingState = (uint)result.OutParameters["BindingState"].Value;
                return ((uint)result.ReturnValue.Value, bindingState);
            }
        }
    
        /// <returns>VolumeKeyProtectorID</returns>
        public (uint, string) ProtectKeyWithNetworkCertificate(string certThumbprint, string friendlyName)
        {
            // Takes the same two inputs as ProtectKeyWithCertificateThumbprint. Only the invoked
            // method name differs.
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("CertThumbprint", certThumbprint, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("FriendlyName", friendlyName, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "ProtectKeyWithNetworkCertificate", parameters);
                string volumeKeyProtectorID = (string)result.OutParameters["VolumeKeyProtectorID"].Value;
                return ((uint)result.ReturnValue.Value, volumeKeyProtectorID);
            }
        }
    
        /// <summary>
        /// Sends one protector ID and returns only the code, like
        /// BackupRecoveryInformationToActiveDirectory but under a different method name.
        /// </summary>
        public uint BackupRecoveryInformationToCloudDomain(string volumeKeyProtectorID)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("VolumeKeyProtectorID", volumeKeyProtectorID, CimType.String, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "BackupRecoveryInformationToCloudDomain", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }
    
        /// <summary>
        /// ServerIPAddresses is sent as CimType.StringArray, the only string-array input in the
        /// class. No address format is checked here.
        /// </summary>
        public uint UnlockWithNetworkServerKey(string localIPAddress, string[] serverIPAddresses)
        {
            using (var cimSession = CimSession.Create(null))
            {
                    var parameters = new CimMethodParametersCollection();
                    parameters.Add(CimMethodParameter.Create("LocalIPAddress", localIPAddress, CimType.String, CimFlags.In));
                    parameters.Add(CimMethodParameter.Create("ServerIPAddresses", serverIPAddresses, CimType.StringArray, CimFlags.In));
    
                var result = cimSession.InvokeMethod(this.instance, "UnlockWithNetworkServerKey", parameters);
                return (uint)result.ReturnValue.Value;
            }
        }

        /// <summary>
        /// Makes no CIM call and uses only the DeviceID property, not the stored instance. Example:
        /// with DeviceID "V1" the result is Win32_EncryptableVolume.DeviceID="V1", and a null
        /// DeviceID interpolates as empty, giving DeviceID="".
        /// </summary>
        public string ReportToConsole()
        {
            // In this verbatim interpolated string each doubled quote yields one literal quote
            // around the DeviceID value.
            return $@"Win32_EncryptableVolume.DeviceID=""{this.DeviceID}""";
        }
    }
}
