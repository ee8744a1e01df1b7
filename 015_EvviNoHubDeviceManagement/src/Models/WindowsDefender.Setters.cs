/*
 * Pushes one setting at a time to the CIM instance held in the class's instance field. Each setter
 * opens a session on the local computer and wraps its argument in a single input parameter named
 * after the matching property. It then calls the instance's "Set" method and returns that method's
 * UInt32 result unchanged. No setter updates the object's own property values.
 */
using System;
using Microsoft.Management.Infrastructure;
using EvviNo.Hub.Device.Management;

namespace EvviNo.Hub.Device.Management.Models {
    public partial class WindowsDefender : IWindowsDefender, IReportToConsole {
        /// <summary>
        /// Sends the interval as a UInt32 parameter. The open, build, invoke and dispose sequence
        /// repeats in every setter below, and matches CimExtensions.InvokeMethod called with one
        /// parameter.
        /// </summary>
        public UInt32 SetSignatureBlobUpdateInterval(UInt32 signatureBlobUpdateInterval) {
            // CimSession.Create(null) targets the local computer. The using block disposes the
            // session even when InvokeMethod throws.
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                // nameof ties the parameter name to the property name, so renaming the property
                // also renames what Set receives.
                arguments.Add(CimMethodParameter.Create(nameof(SignatureBlobUpdateInterval), signatureBlobUpdateInterval, CimType.UInt32, CimFlags.In));
                // The cast expects a boxed UInt32 return value. A null ReturnValue or a value of
                // another type throws instead of returning a code.
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }

        /// <summary>
        /// The share list goes over as one CIM String, exactly as given, with no splitting or
        /// validation here.
        /// </summary>
        public UInt32 SetSignatureDefinitionUpdateFileSharesSources(String signatureDefinitionUpdateFileSharesSources) {
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                arguments.Add(CimMethodParameter.Create(nameof(SignatureDefinitionUpdateFileSharesSources), signatureDefinitionUpdateFileSharesSources, CimType.String, CimFlags.In));
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }

        /// <summary>
        /// The Boolean maps to CimType.Boolean, so only true or false can be sent.
        /// </summary>
        public UInt32 SetSignatureDisableUpdateOnStartupWithoutEngine(Boolean signatureDisableUpdateOnStartupWithoutEngine) {
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                arguments.Add(CimMethodParameter.Create(nameof(SignatureDisableUpdateOnStartupWithoutEngine), signatureDisableUpdateOnStartupWithoutEngine, CimType.Boolean, CimFlags.In));
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }

        /// <summary>
        /// The order is sent as a single String, and any separators inside it are left to the
        /// caller.
        /// </summary>
        public UInt32 SetSignatureFallbackOrder(String signatureFallbackOrder) {
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                arguments.Add(CimMethodParameter.Create(nameof(SignatureFallbackOrder), signatureFallbackOrder, CimType.String, CimFlags.In));
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }

        /// <summary>
        /// The value is forwarded with no range check, so 0 is sent as 0.
        /// </summary>
        public UInt32 SetSignatureFirstAuGracePeriod(UInt32 signatureFirstAuGracePeriod) {
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                arguments.Add(CimMethodParameter.Create(nameof(SignatureFirstAuGracePeriod), signatureFirstAuGracePeriod, CimType.UInt32, CimFlags.In));
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }

        /// <summary>
        /// C# Byte maps to CimType.UInt8, which limits the day to 0 through 255 through the
        /// parameter type alone.
        /// </summary>
        public UInt32 SetSignatureScheduleDay(Byte signatureScheduleDay) {
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                arguments.Add(CimMethodParameter.Create(nameof(SignatureScheduleDay), signatureScheduleDay, CimType.UInt8, CimFlags.In));
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }

        /// <summary>
        /// CimType.DateTime leaves the conversion of the DateTime to the CIM library.
        /// </summary>
        public UInt32 SetSignatureScheduleTime(DateTime signatureScheduleTime) {
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                arguments.Add(CimMethodParameter.Create(nameof(SignatureScheduleTime), signatureScheduleTime, CimType.DateTime, CimFlags.In));
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }

        /// <summary>
        /// With no local check, any UInt32 from 0 to 4294967295 reaches Set.
        /// </summary>
        public UInt32 SetSignatureUpdateCatchupInterval(UInt32 signatureUpdateCatchupInterval) {
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                arguments.Add(CimMethodParameter.Create(nameof(SignatureUpdateCatchupInterval), signatureUpdateCatchupInterval, CimType.UInt32, CimFlags.In));
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Differs from SetSignatureBlobUpdateInterval only in the parameter name.
        /// </summary>
        public UInt32 SetSignatureUpdateInterval(UInt32 signatureUpdateInterval) {
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                arguments.Add(CimMethodParameter.Create(nameof(SignatureUpdateInterval), signatureUpdateInterval, CimType.UInt32, CimFlags.In));
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Consent is sent as UInt8, so it cannot express values outside 0 to 255.
        /// </summary>
        public UInt32 SetSubmitSamplesConsent(Byte submitSamplesConsent) {
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                arguments.Add(CimMethodParameter.Create(nameof(SubmitSamplesConsent), submitSamplesConsent, CimType.UInt8, CimFlags.In));
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Byte[] maps to CimType.UInt8Array, and the whole array travels in one parameter. Its
        /// pairing with the ids sent by SetThreatIDDefaultAction_Ids is not checked here.
        /// </summary>
        public UInt32 SetThreatIDDefaultAction_Actions(Byte[] threatIDDefaultAction_Actions) {
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                arguments.Add(CimMethodParameter.Create(nameof(ThreatIDDefaultAction_Actions), threatIDDefaultAction_Actions, CimType.UInt8Array, CimFlags.In));
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Int64[] maps to CimType.SInt64Array. This call and SetThreatIDDefaultAction_Actions are
        /// separate Set calls, each writing its own array.
        /// </summary>
        public UInt32 SetThreatIDDefaultAction_Ids(Int64[] threatIDDefaultAction_Ids) {
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                arguments.Add(CimMethodParameter.Create(nameof(ThreatIDDefaultAction_Ids), threatIDDefaultAction_Ids, CimType.SInt64Array, CimFlags.In));
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }

        /// <summary>
        /// The flag is sent as CimType.Boolean in its own session.
        /// </summary>
        public UInt32 SetThrottleForScheduledScanOnly(Boolean throttleForScheduledScanOnly) {
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                arguments.Add(CimMethodParameter.Create(nameof(ThrottleForScheduledScanOnly), throttleForScheduledScanOnly, CimType.Boolean, CimFlags.In));
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }

        /// <summary>
        /// The returned code is the result of Set, not the new property value.
        /// </summary>
        public UInt32 SetTrustLabelProtectionStatus(UInt32 trustLabelProtectionStatus) {
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                arguments.Add(CimMethodParameter.Create(nameof(TrustLabelProtectionStatus), trustLabelProtectionStatus, CimType.UInt32, CimFlags.In));
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }

        /// <summary>
        /// nameof(UILockdown) gives exactly "UILockdown", whatever the argument is called.
        /// </summary>
        public UInt32 SetUILockdown(Boolean uILockdown) {
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                arguments.Add(CimMethodParameter.Create(nameof(UILockdown), uILockdown, CimType.Boolean, CimFlags.In));
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }

        /// <summary>
        /// The action code is sent as UInt8, and the UInt32 result of Set is returned unchanged.
        /// </summary>
        public UInt32 SetUnknownThreatDefaultAction(Byte unknownThreatDefaultAction) {
            using (var session = CimSession.Create(null)) {
                var arguments = new CimMethodParametersCollection();
                arguments.Add(CimMethodParameter.Create(nameof(UnknownThreatDefaultAction), unknownThreatDefaultAction, CimType.UInt8, CimFlags.In));
                return (UInt32)session.InvokeMethod(this.instance, "Set", arguments).ReturnValue.Value;
            }
        }
    }
}
