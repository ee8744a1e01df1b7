/*
 * Serializable property bag for one master key: its version, rotation time, secret with hash and
 * salt, protection flags, an activation delay in hours and key-encrypting-key references.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.OAuth2
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class MasterKeyEntity
    {
        public string KeyVersion { get; set; }

        /// <summary>
        /// Held as a string rather than a DateTime, so any parsing is left to the caller.
        /// </summary>
        public string RotationDateTime { get; set; }

        public string Secret { get; set; }

        public string SecretHash { get; set; }

        public int SecretType { get; set; }

        public string Salt { get; set; }

        public string PassphraseHash { get; set; }

        public bool IsProtected { get; set; }

        public int HoursUntilActive { get; set; }

        public string KeyEncryptingKeyId { get; set; }

        public string KeyEncryptingKeyIv { get; set; }

        public bool IsFromConfigFile { get; set; }
    }
}
