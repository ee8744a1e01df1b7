using Core.Data.Contracts;
using LiteDB;

namespace Core.Model
{
    /// <summary>
    /// Model to keep track of BitLocker protectors
    /// </summary>
    public partial class BitlockerRemovableDriveModel : AgentBaseModel,IUnique
    {
        /// <summary>
        /// Identifier of the protector
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Encryption key
        /// </summary>
        public string ClearKey { get; set; }

        /// <summary>
        /// Recovery password stored in bitlocker
        /// </summary>
        public string RecoveryPassword { get; set; }

        /// <summary>
        /// Volume identifier of the removable drive in BitLocker
        /// </summary>
        public string RemovableDriveVolumeIdentifier { get; set; }
    }
}
