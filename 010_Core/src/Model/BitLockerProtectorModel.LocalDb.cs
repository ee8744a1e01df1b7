using System;
using Core.Data.Contracts;
using LiteDB;


namespace Core.Model
{
    /// <summary>
    /// Model to keep track of BitLocker protectors
    /// </summary>
    public partial class BitLockerProtectorModel : AgentBaseModel, IUnique
    {
        /// <summary>
        /// Identifier of the protector
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Type of protector
        /// </summary>
        public string ProtectorType { get; set; }

        /// <summary>
        /// Numerical password stored in bitlocker
        /// </summary>
        public string RecoveryPassword { get; set; }

        /// <summary>
        /// Asymmetric key - later use
        /// </summary>
        public string AsymmetricKey { get; set; }

        /// <summary>
        /// Key protector status
        /// </summary>
        public BitlockerProtectorStatus BitlockerProtectorStatus { get; set; }

        /// <summary>
        /// Not covered by the protector summaries above.
        /// </summary>
        public bool IsEscrowed { get; set; }

        /// <summary>
        /// Stored as an int instead of the rotation status enum.
        /// </summary>
        public int RotationStatus { get; set; }
    }

    /// <summary>
    /// Stored by ordinal.
    /// </summary>
    public enum BitlockerProtectorStatus
    {
        User,
        Active,
        PendingRemoval,
        Added,
        NotYetUploaded
    }
}
