/*
 * Builds SyncML XML that installs and removes SCEP client certificate enrollments on Windows 10
 * desktop devices. GenerateInstallPayload keeps only the profile's payload dictionaries of the
 * SCEP payload type. For each one it looks up the SCEP settings by CA and template id, plus an
 * optional root certificate for that CA, and GenerateWindows10DesktopScepXml turns them into one
 * Atomic block of Add commands ending in an Exec of Enroll. GenerateRemovePayload emits a Get of
 * the root thumbprint followed by one Delete per identifier recorded for the device. Both entry
 * points first store the command prefix in a field that GetTransactionIdentifier reads for every
 * CmdID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Profiles.Helper;
using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model.PayloadModel;
using LanvaRen.UEM.SyncML.Generator.Xsd;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    /// <summary>
    /// Implements both the install and the remove payload interfaces. It holds per-call state in
    /// mutable fields, so each entry point overwrites what the previous call left there.
    /// </summary>
    public class ScepPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        // Const declaration
        private const string DEFAULTHASHINGALGORITHM = "SHA-1"; // Setting this to default SHA1
        /// <summary>
        /// Key looked up in a payload dictionary; its value is parsed as the integer written to the
        /// KeyProtection node.
        /// </summary>
        private const string KEYLOCATION = "ScepKeyLocation";
        /// <summary>
        /// When KeyProtection equals this value, a ContainerName node is also emitted.
        /// </summary>
        private const int PASSPORTKEYSETTING = 4;
        private const int KEYSTORAGEPROVIDERSETTING = 3;
        /// <summary>
        /// Store names substituted for the {CONTEXT} placeholder in the SCEP node URIs.
        /// </summary>
        private const string UserStore = "User";
        private const string DeviceStore = "Device";

        // Variable Declaration
        private readonly ITransactionProvider transactionProvider;
        /// <summary>
        /// Set only by GenerateInstallPayload. It holds either a store code ("1" or "2") or a store
        /// name, and is mapped to a store name later.
        /// </summary>
        private string profileContext = string.Empty;
        /// <summary>
        /// Prefix prepended to every CmdID by GetTransactionIdentifier; both public entry points
        /// set it before any CmdID is drawn.
        /// </summary>
        private string commandPattern = string.Empty;

        /// <summary>
        /// When no provider is passed, a new TransactionProvider supplies the CmdIDs.
        /// </summary>
        public ScepPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <summary>
        /// Returns false. Each remove payload draws fresh CmdIDs from the transaction provider and
        /// reflects the identifiers currently recorded for the device.
        /// </summary>
        public bool IsRemovePayloadCacheable { get => false; }

        /// <summary>
        /// Generate Certificate Install command with the scep/cert commands
        /// </summary>
        /// <param name="profileContextData"></param>
        /// <param name="deviceContext"></param>
        /// <returns></returns>
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // These fields must be set before the loop, because GenerateScepPayloadXml and
            // GetTransactionIdentifier read them rather than taking parameters.
            commandPattern = profileContextData.CommandPrefix;
            profileContext = profileContextData.ProfilePayloadSettings.ProfileContext;
            var scepPayloadXml = new StringBuilder();
            // Exact string match on PayloadType. The dictionary indexer throws
            // KeyNotFoundException for a payload without that key. If nothing matches, an empty
            // string is formatted and returned.
            var groupedPayload = profileContextData.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == "com.lanvaren.winrt.scep").ToList();
            foreach (var payload in groupedPayload)
            {
                scepPayloadXml.Append(GenerateScepPayloadXml(profileContextData, payload));
            }

            // The concatenated Atomic blocks, one per matching payload, are formatted together as
            // a single string.
            return ProfileBaseCommandProcessor.FormatPayload(scepPayloadXml.ToString());
        }

        /// <summary>
        /// Generate Certificate Remove Payload with rootcertificate get transaction and payload delete xmls for scep and payload certificate
        /// </summary>
        /// <param name="profileContextData"></param>
        /// <param name="deviceContext"></param>
        /// <returns></returns>
        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            commandPattern = profileContextData.CommandPrefix;
            var removePayloadXml = new StringBuilder();
            // The key is the profile id plus "_Scep", for example "42_Scep". The indexer throws
            // KeyNotFoundException if no identifiers were recorded under it.
            var payloadIdentityOnDevices = profileContextData.CertificateProfileIdentifiers[profileContextData.ProfilePayloadSettings.ProfileId + "_Scep"];
            // The thumbprint Get comes first and takes its own CmdID, ahead of the Deletes. Unlike
            // them, it is not passed through FormatPayload.
            removePayloadXml.Append("<Get>");
            removePayloadXml.Append(string.Format("<CmdID>{0}</CmdID>" +
                                    "<Item>" +
                                    "<Target>" +
                                   "<LocURI>./cimv2/MDM_MgmtAuthority/MDM_MgmtAuthority.AuthorityName=%22LanvaRen%22/RootThumbprint</LocURI>" +
                                    "</Target>" +
                                    "</Item>", GetTransactionIdentifier()));
            removePayloadXml.Append("</Get>");
            // Each recorded device identifier gets its own Delete command with its own CmdID, and
            // each Delete is formatted separately.
            foreach (var payloadIdentityOnDevice in payloadIdentityOnDevices)
            {
                removePayloadXml.Append(ProfileBaseCommandProcessor.FormatPayload(PayloadXsdHelper.DeleteNodeSerializer(
                        payloadIdentityOnDevice.PayloadIdentifierOnDevice, GetTransactionIdentifier())));
            }

            return removePayloadXml.ToString();
        }

        /// <summary>
        /// Generate SCEP profile install xml with the context (user or Device) and SCEP node install
        /// </summary>
        /// <param name="profileContextData"></param>
        /// <param name="payload"></param>
        /// <returns></returns>
        private string GenerateScepPayloadXml(ProfileContext profileContextData, Dictionary<string, string> payload)
        {
            // A missing key leaves its variable null, and concatenation treats null as empty. So
            // "ca1" and "tpl9" give "ca1_tpl9", but a missing CA id with "tpl9" gives "_tpl9".
            payload.TryGetValue("CertificateSource", out var certificateSource);
            payload.TryGetValue("CertificateAuthorityId", out var certificateAuthorityId);
            payload.TryGetValue("CertificateTemplateId", out var certificateTemplateId);
            var caAndTemplateId = certificateAuthorityId + "_" + certificateTemplateId;
            ScepCertificatePayload scepCertificatePayload = null;
            if (profileContextData.ScepPayloadCertificates != null)
            {
                profileContextData.ScepPayloadCertificates.TryGetValue(caAndTemplateId, out scepCertificatePayload);
            }

            // Throws when the SCEP certificate dictionary is null or lacks the combined key. The
            // message names the CertificateSource value rather than the key that failed.
            if (scepCertificatePayload == null)
            {
                throw new ArgumentException("Missing scep certificate data for " + certificateSource);
            }

            // The root certificate is optional and keyed by CA id alone. A null dictionary, a
            // missing key or an empty list all leave it null, and then no root certificate node is
            // emitted.
            CertificatePayload certificatePayload = null;
            if (profileContextData.PayloadCertificates != null)
            {
                profileContextData.PayloadCertificates.TryGetValue(certificateAuthorityId, out var certificatePayloads);
                if (certificatePayloads != null && certificatePayloads.Count > 0)
                {
                    // With several certificates stored for one CA, only the last in the list is
                    // used; for three entries that is index 2.
                    certificatePayload = certificatePayloads[certificatePayloads.Count - 1];
                }
            }

            // The class-level profileContext field is passed in as the store location.
            return GenerateWindows10DesktopScepXml(payload, scepCertificatePayload, certificatePayload, profileContext);
        }

        /// <summary>
        /// Generate the Windows 10 desktop SCEP enrollment xml
        /// </summary><param name="payload"></param><param name="scepCertificatePayload"></param><param name="certificatePayload"></param><param name="storeLocation"></param>
        /// <remarks>
        /// Platform : Windows10 Desktop
        /// MDM Doc Link : https://docs.microsoft.com/en-gb/windows/client-management/mdm/clientcertificateinstall-csp#windows-10-desktop
        /// Root certificate need to add only once hence once user/Device store is created, retain certificate does not need to created separately.
        ///</remarks>
        private string GenerateWindows10DesktopScepXml(Dictionary<string, string> payload, ScepCertificatePayload scepCertificatePayload, CertificatePayload certificatePayload, string storeLocation)
        {
            // Defaults to 3 when the payload has no key-location entry. int.Parse throws
            // FormatException for a non-numeric value.
            var keyProTectionPassPort = 3;
            if (payload.TryGetValue(KEYLOCATION, out var scepKeyLocationStr))
            {
                keyProTectionPassPort = int.Parse(scepKeyLocationStr);
            }

            // Maps "1" to User and "2" to Device. Any other non-empty value is kept unchanged as
            // the store segment, and an empty one becomes User below.
            if (!string.IsNullOrEmpty(storeLocation))
            {
                if (storeLocation == "1")
                {
                    storeLocation = UserStore;
                }
                else if (storeLocation == "2")
                {
                    storeLocation = DeviceStore;
                }
            }

            var identifier = scepCertificatePayload.Identifier;
            storeLocation = string.IsNullOrEmpty(storeLocation) ? UserStore : storeLocation;
            var atomicRequest = new StringBuilder();

            // Adds the SCEP/{IDENTIFIER} node itself. The Replace then strips the empty Data
            // element that a node Add carries. At this point the builder holds only this one
            // command, so no other Data element is touched.
            atomicRequest.Append(ProfileBaseCommandProcessor.AddNodeSerializer(string.Empty,
                "./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}",
                ProfileBaseCommandProcessor.MetaDataTypeEnum.Node, false, identifier));
            atomicRequest.Replace("<Data />", string.Empty);

            // The install settings are appended in a fixed order, all placed before the Enroll
            // Exec inside the same Atomic block.
            atomicRequest.Append(ProfileBaseCommandProcessor.AddNodeSerializer(scepCertificatePayload.MaxRetriesWhenPending,
                "./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/RetryCount", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer, false, identifier));

            atomicRequest.Append(ProfileBaseCommandProcessor.AddNodeSerializer(scepCertificatePayload.RetryTimeout,
                "./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/RetryDelay", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer, false, identifier));

            atomicRequest.Append(ProfileBaseCommandProcessor.AddNodeSerializer(scepCertificatePayload.KeyUsage,
               "./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/KeyUsage",
               ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer, false, identifier));

            atomicRequest.Append(ProfileBaseCommandProcessor.AddNodeSerializer(scepCertificatePayload.KeySize,
                "./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/KeyLength",
                ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer, false, identifier));

            // The hash algorithm is always the SHA-1 constant; it is not taken from the payload.
            atomicRequest.Append(ProfileBaseCommandProcessor.AddNodeSerializer(DEFAULTHASHINGALGORITHM, "./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/HashAlgorithm",
                ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier));

            atomicRequest.Append(ProfileBaseCommandProcessor.AddNodeSerializer(scepCertificatePayload.Subject,
            "./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/SubjectName", ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier));

            atomicRequest.Append(ProfileBaseCommandProcessor.AddNodeSerializer(scepCertificatePayload.EKUs.Trim(),
            "./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/EKUMapping", ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier));

            // SubjectAlternativeNames is emitted only when Sans is non-empty. Every other install
            // setting is emitted unconditionally.
            if (!string.IsNullOrEmpty(scepCertificatePayload.Sans))
            {
                atomicRequest.Append(ProfileBaseCommandProcessor.AddNodeSerializer(scepCertificatePayload.Sans,
                           "./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/SubjectAlternativeNames", ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier));
            }

            atomicRequest.Append(ProfileBaseCommandProcessor.AddNodeSerializer(keyProTectionPassPort,
               "./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/KeyProtection", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer, false, identifier));

            // ContainerName is added only for key protection 4, so the default value of 3 never
            // emits it.
            if (keyProTectionPassPort == PASSPORTKEYSETTING)
            {
                atomicRequest.Append(ProfileBaseCommandProcessor.AddNodeSerializer(scepCertificatePayload.ContainerName,
                    "./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/ContainerName", ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier));
            }

            atomicRequest.Append(ProfileBaseCommandProcessor.AddNodeSerializer(scepCertificatePayload.Scepurl,
                "./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/ServerURL", ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier));

            atomicRequest.Append(ProfileBaseCommandProcessor.AddNodeSerializer(scepCertificatePayload.ChallengeToken,
               "./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/Challenge", ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier));

            atomicRequest.Append(ProfileBaseCommandProcessor.AddNodeSerializer(scepCertificatePayload.ThumbprintOfCa,
                "./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/CAThumbprint", ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier));

            // Enroll is the last SCEP command, so it follows every setting it depends on.
            atomicRequest.Append(ProfileBaseCommandProcessor.ExecNodeSerializerWithoutMetaAndData(
                "./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/SCEP/{IDENTIFIER}/Install/Enroll", identifier));

            // Both placeholders are replaced once, across everything appended so far. With
            // identifier "abc" and store "Device", the Enroll target becomes
            // "./Device/Vendor/MSFT/ClientCertificateInstall/SCEP/abc/Install/Enroll". The root
            // certificate node appended afterwards builds its own URI instead.
            atomicRequest.Replace("{IDENTIFIER}", identifier).Replace("{CONTEXT}", storeLocation);

            // The certificate bytes are base64-encoded and added under the System root store,
            // whatever user or device store the SCEP nodes used.
            if (certificatePayload != null)
            {
                var thumbprint = certificatePayload.CertificateThumbprint;
                var encodedCertificate = Convert.ToBase64String(certificatePayload.CertificateData);
                storeLocation = "System";
                atomicRequest.Append(ProfileBaseCommandProcessor.AddNodeSerializer(
                    encodedCertificate, ("./Vendor/MSFT/CertificateStore/Root/{CONTEXT}/{THUMBPRINT}/EncodedCertificate".Replace("{CONTEXT}", storeLocation).Replace("{THUMBPRINT}", thumbprint)),
                    ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier));
            }

            // Doubled braces make string.Format emit a literal {CmdID} placeholder, which is
            // replaced a few lines below.
            atomicRequest = new StringBuilder(string.Format("<Atomic><CmdID>{{CmdID}}</CmdID>{0}</Atomic>",
                atomicRequest));
            // Collapses any ".//" sequence in the assembled XML to "./".
            atomicRequest.Replace(".//", "./");
            // The Atomic's CmdID is drawn only after all of its inner commands have been
            // serialized.
            var cmdID = GetTransactionIdentifier();
            atomicRequest = atomicRequest.Replace("{CmdID}", cmdID);

            return atomicRequest.ToString();
        }

        /// <summary>
        /// Generate TransactionIdentifier
        /// </summary>
        /// <returns></returns>
        private string GetTransactionIdentifier()
        {
            // Reads the provider's GetTransactionIdentifier property on each call. With prefix
            // "P1" and identifier "5" the result is "P1.5"; with an empty prefix it is just "5".
            return !string.IsNullOrEmpty(commandPattern) ? string.Format("{0}.{1}", commandPattern, transactionProvider.GetTransactionIdentifier) : transactionProvider.GetTransactionIdentifier;
        }
    }
}
