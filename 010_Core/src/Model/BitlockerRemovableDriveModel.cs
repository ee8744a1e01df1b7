using System;
using LiteDB;
using Newtonsoft.Json;

namespace Core.Model
{
    /// <summary>
    /// Snapshot of one removable drive's BitLocker state.
    /// </summary>
    public partial class BitlockerRemovableDriveModel
    {
        /// <summary>
        /// The bool holds the numeric flag: false is locked and true is unlocked.
        /// </summary>
        public bool LockStatus { get; set; } //LockStatus: 0 Means Locked, 1 Means UnLocked
        /// <summary>
        /// False means protection is off and true means it is on.
        /// </summary>
        public bool ProtectionStatus { get; set; }//ProtectionStatus: 0 Means Off, 1 Means On
        public string EncryptionMethod { get; set; } //Encryption Method - Ex: XTS_AES256
        /// <summary>
        /// Expected range is 0 to 100.
        /// </summary>
        public long PercentageEncrypted { get; set; } //PercentageEncrption: 0 to 100
        public string ConversionStatus { get; set; }//ConversionStatus - FullyDecrypted, FullyEncrypted
        public string BitlockerVersion { get; set; } //BitLocker Version - Ex: Ver2
        /// <summary>
        /// Held in bytes even though the example states gigabytes.
        /// </summary>
        public long SizeInBytes { get; set; } //Size of Volume Ex: 25GB
        public string FriendlyName { get; set; } //FriendlyName
        public string VolumeIdentifier { get; set; } //Volume GUID Identifier
        public string KeyProtectorId { get; set; } //KeyProtectorId 
        public string IdentificationField { get; set; }//IdentificationField in grpup policy settigs
        /// <summary>
        /// Holds the recovery key itself, so this row carries secret material.
        /// </summary>
        public string RecoveryKey { get; set; } //RecoveryKey which we fetch and will pass to UEM Tamplate to show in UI
    }
       
}
