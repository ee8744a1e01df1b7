/*
 * Builds the SyncML commands that install Windows certificates on a device and the commands that
 * later remove them. GenerateInstallPayload goes through the profile's certificate payloads and
 * looks up the issued certificate for each one. Based on the payload's source and target store, it
 * emits an Atomic PFXCertInstall block for private-key and escrow certificates, or
 * CertificateStore and RootCATrustedCertificates writes for the others. GenerateRemovePayload
 * emits a Get of the management authority's root thumbprint, plus a Delete for each certificate
 * node recorded on the device. Both entry points first copy the command prefix into instance
 * fields that the private builders and GetTransactionIdentifier read, so one of them must run
 * before those helpers; on the install path, command IDs are first written as a {CmdID} token and
 * filled in per payload.
 */
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
using LanvaRen.UEM.SyncML.Generator.Profiles.Helper;
using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model.PayloadModel;
using LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.Certificate;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    public class WindowsCertificatePayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// Key location value that also requires a ContainerName node in the PFX install block; any
        /// other value leaves that node out.
        /// </summary>
        private const int KEYLOCATIONPASSPORT = 4;
        /// <summary>
        /// OMA-DM URI templates; {CONTEXT}, {GUID}, {STORE} and {THUMBPRINT} are filled by plain
        /// string substitution before each command is serialized.
        /// </summary>
        private const string PfxCertInstallNode = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/PFXCertInstall/{GUID}";
        private const string PfxCertInstallKeyLocation = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/PFXCertInstall/{GUID}/KeyLocation";
        private const string PfxCertInstallCertPassword = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/PFXCertInstall/{GUID}/PFXCertPassword";
        private const string PfxCertInstallContainerName = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/PFXCertInstall/{GUID}/ContainerName";
        private const string PfxCertInstallCertBlob = @"./{CONTEXT}/Vendor/MSFT/ClientCertificateInstall/PFXCertInstall/{GUID}/PFXCertBlob";
        private const string CertificateStoreCertInstallNode = @"./Vendor/MSFT/CertificateStore/My/{CONTEXT}/{THUMBPRINT}";
        private const string CertificateStoreCertInstallEncodedCertificate = @"./Vendor/MSFT/CertificateStore/My/{CONTEXT}/{THUMBPRINT}/EncodedCertificate";
        private const string CertificateStoreRootCertInstallEncodedCertificate = @"./Vendor/MSFT/CertificateStore/Root/{CONTEXT}/{THUMBPRINT}/EncodedCertificate";
        private const string RootCaCertificateInstallEncodedCertificate = @"./{CONTEXT}/Vendor/MSFT/RootCATrustedCertificates/{STORE}/{THUMBPRINT}/EncodedCertificate";
        /// <summary>
        /// The doubled braces come out of string.Format as a literal {CmdID}, so every Atomic built
        /// from this template still carries the token that
        /// GenerateWindows10DesktopCertificatePayloadXml later replaces with the real command ID.
        /// </summary>
        private const string PrefixForAtomic = "<Atomic><CmdID>{{CmdID}}</CmdID>{0}</Atomic>";
        /// <summary>
        /// Exact values, braces included, that the Smime payload key must hold for an escrow
        /// gateway certificate; GenerateSkeletonXmlForEscrow rejects any other value.
        /// </summary>
        private const string SMIMESIGNCERTIFICATE = "{SmimeSigningCertificate}";
        private const string SMIMEENCRYPTIONCERTIFICATE = "{SmimeEncryptionCertificate}";
        private const string SMIME = "Smime";
        private readonly ITransactionProvider transactionProvider;
        /// <summary>
        /// The entry methods set these and the private builders read them, so they hold the values
        /// of the most recent GenerateInstallPayload or GenerateRemovePayload call; only the
        /// install path sets profileContext.
        /// </summary>
        private string commandPattern = string.Empty;
        private string profileContext = string.Empty;


        /// <summary>
        /// When no provider is passed, a default TransactionProvider supplies the command IDs.
        /// </summary>
        public WindowsCertificatePayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        public bool IsRemovePayloadCacheable => false;
        /// <summary>
        /// deviceContext is not used here; the install output depends only on the profile context.
        /// </summary>
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            commandPattern = profileContextData.CommandPrefix;
            // Fallback store location that GenerateCertificateXMl uses when a payload gives none.
            this.profileContext = profileContextData.ProfilePayloadSettings.ProfileContext;
            StringBuilder sb = new StringBuilder();
            sb.Append(GenerateWindows10DesktopCertificatePayloadXml(profileContextData));
            return sb.ToString();
        }
        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // The flag lives on the shared profile context, so only the first call for a context
            // produces commands and each later call returns an empty string. The flag is set
            // before the payload is built, so it stays set even if building throws.
            if (profileContextData.CredentialPayloadProcessed)
            {
                return string.Empty;
            }

            commandPattern = profileContextData.CommandPrefix;
            profileContextData.CredentialPayloadProcessed = true;

            return GenerateCertificateRemovePayload(profileContextData, deviceContext);
        }

        private string GenerateCertificateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            StringBuilder sb = new StringBuilder();
            ModelFamily modelFamily = deviceContext.ModelFamily;
            // Identifiers are keyed by the profile ID plus "_Certificate"; for example, profile 42
            // looks up "42_Certificate".
            List<PayloadIdentifierOnDeviceEntity> payloadIdentifiers = profileContextData.CertificateProfileIdentifiers[profileContextData.ProfilePayloadSettings.ProfileId.ToString() + "_Certificate"];
            sb.Append("<Get>");
            // This Get of the LanvaRen management authority's RootThumbprint is emitted on every
            // remove, even when no Delete follows; %22 is the URL-encoded double quote around the
            // authority name.
            sb.Append($"<CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./cimv2/MDM_MgmtAuthority/MDM_MgmtAuthority.AuthorityName=%22LanvaRen%22/RootThumbprint</LocURI></Target></Item>");
            sb.Append("</Get>");

            // Deletes are emitted only for model families at or above Desktop in the ModelFamily
            // ordering, and only when identifiers were recorded.
            if (modelFamily >= ModelFamily.Desktop && payloadIdentifiers.Any())
            {
                foreach (PayloadIdentifierOnDeviceEntity old in payloadIdentifiers)
                {
                    // Stripping the leaf turns a recorded value URI into its parent node, so the
                    // whole certificate node is deleted. For example,
                    // ./Vendor/MSFT/CertificateStore/My/User/AB12/EncodedCertificate becomes
                    // ./Vendor/MSFT/CertificateStore/My/User/AB12. Each Delete gets its own
                    // command ID.
                    sb.Append(ProfileBaseCommandProcessor.FormatPayload(PayloadXsdHelper.DeleteNodeSerializer(old.PayloadIdentifierOnDevice.Replace("/Thumbprint", string.Empty).Replace("/EncodedCertificate", string.Empty), GetTransactionIdentifier())));
                }
            }

            return sb.ToString();
        }

        private string GenerateWindows10DesktopCertificatePayloadXml(ProfileContext profileContextData)
        {
            StringBuilder certificateprofile = new StringBuilder();
            // Only payloads whose PayloadType is com.lanvaren.winrt.certificate are processed, in
            // their stored order.
            foreach (Dictionary<string, string> payload in profileContextData.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == "com.lanvaren.winrt.certificate"))
            {
                payload.TryGetValue("CertificateSource", out string certificateSource);
                payload.TryGetValue("UUID", out string payloadUUID);
                payload.TryGetValue("StoreLocation", out string storeLocation);
                // Uses the same prefix rule as GetTransactionIdentifier, computed once per payload
                // so that every {CmdID} token added for this payload receives the same value.
                string cmdIdPattern = string.IsNullOrEmpty(commandPattern)
                    ? transactionProvider.GetTransactionIdentifier
                    : string.Format("{0}.{1}", commandPattern, transactionProvider.GetTransactionIdentifier);

                // Runs for every source before the switch. A non-escrow payload without an issued
                // certificate therefore aborts the whole install with ArgumentException, even when
                // the switch would ignore that source.
                CertificatePayload certificateRequestResult = GetDefinedCertificateRequestResult(profileContextData, payloadUUID, certificateSource, out bool isPrivateKeyCert);

                switch (certificateSource)
                {
                    case "DefinedCA":
                        // Defined CA certificates are always treated as carrying a private key,
                        // whatever HasPrivateKey reported.
                        certificateprofile.Append(GenerateCertificateXMl(payload, certificateRequestResult, true, storeLocation));
                        break;

                    case "InternalCA":
                        // Internal CA certificates default to having a private key. When
                        // CertificateType is present, only the value "Pfx" keeps it, so for
                        // example "Cert" switches to the public-only path.
                        isPrivateKeyCert = true;
                        string certificateType;
                        if (payload.TryGetValue("CertificateType", out certificateType))
                        {
                            isPrivateKeyCert = certificateType == X509ContentType.Pfx.ToString();
                        }

                        certificateprofile.Append(GenerateCertificateXMl(payload, certificateRequestResult, isPrivateKeyCert, storeLocation));
                        break;

                    case "Upload":
                        // Uploaded certificates follow the HasPrivateKey value of the last issued
                        // entry.
                        certificateprofile.Append(GenerateCertificateXMl(payload, certificateRequestResult, isPrivateKeyCert, storeLocation));
                        break;

                    case "UserCertificate":
                        // User certificates always go to the User context, whatever StoreLocation
                        // says.
                        certificateprofile.Append(GenerateCertificateXMl(payload, certificateRequestResult, isPrivateKeyCert, "User"));
                        // For user certificates, the newest certificate is installed first. Then
                        // every old S/MIME certificate recorded for the payload is emitted, but
                        // only when OldSmimeCertificates is set.
                        certificateprofile.Append(GenerateUserCertificateXMl(profileContextData, payloadUUID, payload, isPrivateKeyCert));
                        break;

                    case "EscrowGateway":
                        // certificateRequestResult may be null here; the escrow output uses the
                        // fixed values from GenerateSkeletonXmlForEscrow instead.
                        if (profileContextData.ProcessEscrowGatewayProfiles)
                        {
                            string escrowCert = GenerateSkeletonXmlForEscrow(payload);
                            // The archive template is appended only while the context's stored
                            // copy is blank. Storing the filled-in copy then makes later escrow
                            // payloads in the same context skip it.
                            if (string.IsNullOrWhiteSpace(profileContextData.EscrowGWWindowsArchiveTemplate))
                                {
                                escrowCert += EscrowGatewayLookups.WindowsArchiveTemplate;
                                // The stored copy gets its {CmdID} filled here, while the appended
                                // copy is filled by the replace at the end of the loop.
                                profileContextData.EscrowGWWindowsArchiveTemplate = EscrowGatewayLookups.WindowsArchiveTemplate.Replace("{CmdID}", cmdIdPattern);
                            }

                            certificateprofile.Append(escrowCert);
                        }

                        break;

                    default:
                        break;
                }

                // Runs after each payload, so tokens from earlier payloads are already gone and
                // only this payload's tokens receive cmdIdPattern.
                certificateprofile.Replace("{CmdID}", cmdIdPattern);
            }

            return ProfileBaseCommandProcessor.FormatPayload(certificateprofile.ToString());
        }

        private CertificatePayload GetDefinedCertificateRequestResult(ProfileContext profileContextData, string payloadUuid, string certificateSource, out bool isPrivateKeyCert)
        {
            isPrivateKeyCert = false;
            CertificatePayload certificateRequestResult = null;

            if (profileContextData.PayloadCertificates != null)
            {
                profileContextData.PayloadCertificates.TryGetValue(payloadUuid, out List<CertificatePayload> certificateRequestResultList);

                if (certificateRequestResultList != null && certificateRequestResultList.Count > 0)
                {
                    // When several certificates were issued for a payload, the last one in the
                    // list is used.
                    certificateRequestResult = certificateRequestResultList[certificateRequestResultList.Count - 1];
                    isPrivateKeyCert = certificateRequestResult.HasPrivateKey;
                }
            }

            // Escrow gateway payloads are exempt and continue with a null result.
            if (certificateSource != "EscrowGateway" && certificateRequestResult == null)
            {
                // don't send a SyncML packet for defined certificates, if the certificate wasn't issued
                throw new ArgumentException("Missing certificate data for " + certificateSource);
            }

            return certificateRequestResult;
        }

        private StringBuilder GenerateUserCertificateXMl(ProfileContext profileContextData, string payloadUUID, Dictionary<string, string> payload, bool isPrivateKeyCert)
           {
            StringBuilder userCertSyncMLPakcet = new StringBuilder();

            // Nothing is emitted when the context has no old S/MIME map or no entry for this UUID.
            // Otherwise each old certificate, in list order, gets its own block with the same
            // private-key decision as the current one.
            if (profileContextData.OldSmimeCertificates != null)
            {
                profileContextData.OldSmimeCertificates.TryGetValue(payloadUUID, out List<CertificatePayload> oldCertificates);

                if (oldCertificates == null)
                {
                    return userCertSyncMLPakcet;
                }

                foreach (CertificatePayload oldCert in oldCertificates)
                {
                    userCertSyncMLPakcet.Append(GenerateCertificateXMl(payload, oldCert, isPrivateKeyCert, "User"));
                }
            }

            return userCertSyncMLPakcet;
        }

        private string GenerateCertificateXMl(Dictionary<string, string> payload, CertificatePayload certificateRequestResult, bool isPrivateKeyCert, string storeLocation)
        {
            // A payload without CertificateStore yields no commands, and this check runs before
            // the certificate result is read.
            payload.TryGetValue("CertificateStore", out string certificateStore);

            if (certificateStore == null)
            {
                return string.Empty;
            }

            // An empty location takes the profile's context, "1" becomes User, "2" becomes Device,
            // and any other value is kept as it is. If the profile context is also empty, the
            // fallback below makes it User.
            if (string.IsNullOrEmpty(storeLocation))
            {
                storeLocation = this.profileContext;
            }
            else if (storeLocation == "1")
            {
                storeLocation = "User";
            }
            else if (storeLocation == "2")
            {
                storeLocation = "Device";
            }

            storeLocation = string.IsNullOrEmpty(storeLocation) ? "User" : storeLocation;

            // The certificate bytes are sent as Base64 text.
            string certificateData = Convert.ToBase64String(certificateRequestResult.CertificateData);
            string certificateThumbprint = certificateRequestResult.CertificateThumbprint;
            string certificatePwd = certificateRequestResult.CertificatePassword;

            string identifier = certificateRequestResult.Identifier;

            // is its not "my" store it is a trust cert
            if (!certificateStore.Equals("MY", StringComparison.OrdinalIgnoreCase))
            {
                isPrivateKeyCert = false;
            }

            StringBuilder syncmlSchemaNode;

            // MY and EASCertificate share the personal-store path. EASCertificate is not MY, so
            // isPrivateKeyCert was already cleared above and EAS certificates always take the
            // CertificateStore branch. Every other store name, Root included, goes to
            // GeneratePayloadForNonMyAndEASCertificate.
            if (certificateStore.Equals("MY", StringComparison.OrdinalIgnoreCase)
                || certificateStore.Equals("EASCertificate", StringComparison.OrdinalIgnoreCase))
            {
                syncmlSchemaNode = GeneratePayloadForMyAndEASCertificate(identifier, payload, certificateData, certificatePwd, certificateThumbprint, isPrivateKeyCert, storeLocation);
            }
            else
            {
                syncmlSchemaNode = GeneratePayloadForNonMyAndEASCertificate(identifier, certificateStore, certificateData, certificateThumbprint, storeLocation);
            }

            // Collapses any doubled slash after the leading dot, so every URI starts with a single
            // "./".
            syncmlSchemaNode.Replace(".//", "./");
            return ProfileBaseCommandProcessor.FormatPayload(syncmlSchemaNode.ToString());
        }

        private StringBuilder GeneratePayloadForMyAndEASCertificate(string identifier, Dictionary<string, string> payload, string certificateData, string certificatePwd, string certificateThumbprint, bool isPrivateKeyCert, string storeLocation)
        {
            StringBuilder syncmlSchemaNode = new StringBuilder();

            // A private-key certificate becomes one Atomic of Adds under PFXCertInstall, keyed by
            // the certificate identifier: the node, KeyLocation, the PFX blob, the password, and
            // ContainerName only for key location 4.
            if (isPrivateKeyCert)
            {
                // Default key location when the payload gives none; a non-numeric KeyLocation
                // makes int.Parse throw FormatException.
                int keyLocation = 2;
                string keyLocationStr;
                if (payload.TryGetValue("KeyLocation", out keyLocationStr))
                {
                    keyLocation = int.Parse(keyLocationStr);
                }

                string containerName;
                payload.TryGetValue("ContainerName", out containerName);

                // set default context to user if it is not passed from UI
                storeLocation = string.IsNullOrEmpty(storeLocation) ? "User" : storeLocation;

                syncmlSchemaNode.Append(ProfileBaseCommandProcessor.AddNodeSerializer(string.Empty, PfxCertInstallNode.Replace("{CONTEXT}", storeLocation).Replace("{GUID}", identifier), ProfileBaseCommandProcessor.MetaDataTypeEnum.Node, false, identifier));
                // At this point the builder holds only the node Add, so only that command's empty
                // Data element is removed; the value Adds appended later keep theirs.
                syncmlSchemaNode.Replace("<Data />", string.Empty);
                syncmlSchemaNode.Append(ProfileBaseCommandProcessor.AddNodeSerializer(keyLocation, PfxCertInstallKeyLocation.Replace("{CONTEXT}", storeLocation).Replace("{GUID}", identifier), ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer, false, identifier));
                syncmlSchemaNode.Append(ProfileBaseCommandProcessor.AddNodeSerializer(certificateData, PfxCertInstallCertBlob.Replace("{CONTEXT}", storeLocation).Replace("{GUID}", identifier), ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier));
                syncmlSchemaNode.Append(ProfileBaseCommandProcessor.AddNodeSerializer(certificatePwd, PfxCertInstallCertPassword.Replace("{CONTEXT}", storeLocation).Replace("{GUID}", identifier), ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier));

                if (keyLocation == KEYLOCATIONPASSPORT)
                {
                    syncmlSchemaNode.Append(ProfileBaseCommandProcessor.AddNodeSerializer(containerName, PfxCertInstallContainerName.Replace("{CONTEXT}", storeLocation).Replace("{GUID}", identifier), ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier));
                }

                // Rebuilding the builder from the template puts all the Adds above inside a single
                // Atomic.
                syncmlSchemaNode = new StringBuilder(string.Format(PrefixForAtomic, syncmlSchemaNode));
            }
            else
            {
                // Device maps to the System context and every other location to User; for example,
                // a profile context of "Foo" becomes User.
                string certificateContext = storeLocation.Equals("Device", StringComparison.InvariantCultureIgnoreCase) ? "System" : "User";
                syncmlSchemaNode.Append(ProfileBaseCommandProcessor.AddNodeSerializer(string.Empty, CertificateStoreCertInstallNode.Replace("{CONTEXT}", certificateContext).Replace("{THUMBPRINT}", certificateThumbprint), ProfileBaseCommandProcessor.MetaDataTypeEnum.Node, false, identifier));
                syncmlSchemaNode.Replace("<Data />", string.Empty);
                syncmlSchemaNode.Append(ProfileBaseCommandProcessor.AddNodeSerializer(certificateData, CertificateStoreCertInstallEncodedCertificate.Replace("{CONTEXT}", certificateContext).Replace("{THUMBPRINT}", certificateThumbprint), ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier));
                // The node Add and the EncodedCertificate Add stay outside any Atomic, while a
                // Replace of the same EncodedCertificate URI goes in its own Atomic, so the device
                // receives both an Add and a Replace for one value.
                syncmlSchemaNode.Append(string.Format(PrefixForAtomic, ProfileBaseCommandProcessor.ReplaceNodeSerializer(certificateData, CertificateStoreCertInstallEncodedCertificate.Replace("{CONTEXT}", certificateContext).Replace("{THUMBPRINT}", certificateThumbprint), ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier, null, false)));
            }

            return syncmlSchemaNode;
        }

        private StringBuilder GeneratePayloadForNonMyAndEASCertificate(string identifier, string certificateStore, string certificateData, string certificateThumbprint, string storeLocation)
        {
            StringBuilder syncmlSchemaNode = new StringBuilder();

            if (string.Equals(certificateStore, "Root", StringComparison.OrdinalIgnoreCase))
            {
                // Unlike the personal-store path, only "User" maps to User here and every other
                // location maps to System, so "Foo" becomes System.
                string certificateContext = storeLocation.Equals("User", StringComparison.InvariantCultureIgnoreCase) ? "User" : "System";

                syncmlSchemaNode.Append(ProfileBaseCommandProcessor.AddNodeSerializer(certificateData, CertificateStoreRootCertInstallEncodedCertificate.Replace("{CONTEXT}", certificateContext).Replace("{THUMBPRINT}", certificateThumbprint), ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier));
                syncmlSchemaNode.Append(string.Format(PrefixForAtomic, ProfileBaseCommandProcessor.ReplaceNodeSerializer(certificateData, CertificateStoreRootCertInstallEncodedCertificate.Replace("{CONTEXT}", certificateContext).Replace("{THUMBPRINT}", certificateThumbprint), ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier, null, false)));
            }
            else
            {
                certificateStore = certificateStore.Equals("ROOT", StringComparison.InvariantCultureIgnoreCase) ? "Root" : certificateStore;
                // Other stores get only an Atomic Replace under RootCATrustedCertificates, with
                // the store name and the unmapped location placed directly in the URI. For
                // example, store CA with location Device gives
                // ./Device/Vendor/MSFT/RootCATrustedCertificates/CA/<thumbprint>/EncodedCertificate.
                syncmlSchemaNode.Append(string.Format(PrefixForAtomic, ProfileBaseCommandProcessor.ReplaceNodeSerializer(certificateData, RootCaCertificateInstallEncodedCertificate.Replace("{CONTEXT}", storeLocation).Replace("{STORE}", certificateStore).Replace("{THUMBPRINT}", certificateThumbprint), ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier, null, false)));
            }

            return syncmlSchemaNode;
        }

        private string GenerateSkeletonXmlForEscrow(Dictionary<string, string> payload)
        {
            string certificateData;
            string certificatePwd;
            string certificateThumbprint;
            payload.TryGetValue(SMIME, out string payloadSmimeValue);

            // A missing Smime key leaves the value null, which ends in the exception branch.
            if (payloadSmimeValue == SMIMESIGNCERTIFICATE)
            {
                certificateData = "EG-SIGN-CERT-VALUE";
                certificatePwd = "EG-SIGN-CERT-PASSWORD";
                certificateThumbprint = "EG-SIGN-CERT-THUMBPRINT";
            }
            else if (payloadSmimeValue == SMIMEENCRYPTIONCERTIFICATE)
            {
                certificateData = "EG-ENCRYPT-CERT-VALUE";
                certificatePwd = "EG-ENCRYPT-CERT-PASSWORD";
                certificateThumbprint = "EG-ENCRYPT-CERT-THUMBPRINT";
            }
            else
            {
                throw new ArgumentException("Unsupported certificate type " + payloadSmimeValue);
            }

            // Escrow certificates always use the User context and key location 2, never get a
            // ContainerName, and use the thumbprint string as both the PFXCertInstall segment and
            // the identifier.
            string storeLocation = "User";
            int keyLocation = 2;
            StringBuilder syncmlSchemaNode = new StringBuilder();

            syncmlSchemaNode.Append(ProfileBaseCommandProcessor.AddNodeSerializer(string.Empty, PfxCertInstallNode.Replace("{CONTEXT}", storeLocation).Replace("{GUID}", certificateThumbprint), ProfileBaseCommandProcessor.MetaDataTypeEnum.Node, false, certificateThumbprint));
            syncmlSchemaNode.Replace("<Data />", string.Empty);
            syncmlSchemaNode.Append(ProfileBaseCommandProcessor.AddNodeSerializer(keyLocation, PfxCertInstallKeyLocation.Replace("{CONTEXT}", storeLocation).Replace("{GUID}", certificateThumbprint), ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer, false, certificateThumbprint));
            syncmlSchemaNode.Append(ProfileBaseCommandProcessor.AddNodeSerializer(certificateData, PfxCertInstallCertBlob.Replace("{CONTEXT}", storeLocation).Replace("{GUID}", certificateThumbprint), ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, certificateThumbprint));
            syncmlSchemaNode.Append(ProfileBaseCommandProcessor.AddNodeSerializer(certificatePwd, PfxCertInstallCertPassword.Replace("{CONTEXT}", storeLocation).Replace("{GUID}", certificateThumbprint), ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, certificateThumbprint));
            // The Atomic carries the {CmdID} token, which the calling loop fills in.
            syncmlSchemaNode = new StringBuilder(string.Format(PrefixForAtomic, syncmlSchemaNode));
            syncmlSchemaNode.Replace(".//", "./");

            return ProfileBaseCommandProcessor.FormatPayload(syncmlSchemaNode.ToString());
        }

        /// <summary>
        /// Prefixes the provider's ID with the command prefix when one is set, so prefix "3" and ID
        /// "7" give "3.7"; with no prefix the bare ID is returned.
        /// </summary>
        private string GetTransactionIdentifier()
        {
            if (!string.IsNullOrEmpty(commandPattern))
            {
                return $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}";
            }

            return transactionProvider.GetTransactionIdentifier;
        }
    }
}
