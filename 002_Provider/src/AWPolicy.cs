/*
 * Data row for one policy. It holds an override key and salt, expiration and cache texts and time
 * windows, and policy-server settings. It also holds guest and VM permissions, USB allowances,
 * revocation state and a version. Collections list the entitlements, instances and USB
 * restrictions that refer to it, and the class has no logic beyond setting those collections up.
 */
using System;
using System.Collections.Generic;

namespace Provider
{
    public partial class AWPolicy
    {
        /// <summary>
        /// Starts every collection as an empty HashSet so a new policy can be added to without null
        /// checks; a caller that later assigns null removes that guarantee.
        /// </summary>
        public AWPolicy()
        {
            this.AWUserEntitlements = new HashSet<AWUserEntitlement>();
            this.AWInstanceVMs = new HashSet<AWInstanceVM>();
            this.AWUsbRestrictions = new HashSet<AWUsbRestriction>();
        }

        public string policyId { get; set; }
        public string adminOverrideKey { get; set; }
        public string adminOverrideSalt { get; set; }
        public string expirationExpirationText { get; set; }
        public string expirationValidFrom { get; set; }
        public string expirationValidTill { get; set; }
        public string expirationWarningText { get; set; }
        /// <summary>
        /// The nullable bools here are three-state: null means no value was stored, which is
        /// distinct from false.
        /// </summary>
        public Nullable<bool> forceEncryptionPasswordChangeOrMove { get; set; }
        public Nullable<bool> ghiAllowCopyPaste { get; set; }
        public Nullable<bool> ghiAllowDragDrop { get; set; }
        public Nullable<bool> ghiAllowSharedFolders { get; set; }
        public Nullable<bool> guestSetupJoinDomain { get; set; }
        public Nullable<bool> multipleVMsAllow { get; set; }
        public string policyCacheExpireText { get; set; }
        public Nullable<long> policyCacheLifetime { get; set; }
        public Nullable<long> policyCacheWarningPeriod { get; set; }
        public string policyCacheWarningText { get; set; }
        public Nullable<bool> policyServerIsPolicyServer { get; set; }
        /// <summary>
        /// Raw bytes kept exactly as assigned; no parsing or checking happens in this class.
        /// </summary>
        public byte[] policyServerRootCertificate { get; set; }
        public string policyServerServerAddress { get; set; }
        public Nullable<long> policyServerUpdateFrequency { get; set; }
        public Nullable<bool> policyServerUseServer { get; set; }
        public string policySetAuthenticationType { get; set; }
        public Nullable<bool> revoked { get; set; }
        public Nullable<int> usbDevicesAllow { get; set; }
        public Nullable<double> usbDevicesFamily { get; set; }
        public Nullable<long> version { get; set; }
        public Nullable<bool> vmSettingsAllowChangeMemory { get; set; }
        public Nullable<bool> vmSettingsAllowChangeCPU { get; set; }
        public Nullable<bool> wiped { get; set; }

        public virtual ICollection<AWUserEntitlement> AWUserEntitlements { get; set; }
        public virtual ICollection<AWInstanceVM> AWInstanceVMs { get; set; }
        public virtual ICollection<AWUsbRestriction> AWUsbRestrictions { get; set; }
    }
}
