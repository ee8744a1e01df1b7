/*
 * Builds the certificate list sample, a byte message listing the certificates that the active
 * user's certificate profiles reference and that are actually present in a Windows certificate
 * store. PrepareSamplesAsync first checks the agent behaviour type and the RegisteredMode feature,
 * then asks GetCertificateListDetailsAsync for entries, which delegates to
 * GetCertificateFromProfileAsync. That method walks each profile and profile group, turns the
 * group settings into an expected entry with GetCertEntry, reads the matching store through the
 * injected reader (impersonating the logged-in user for user stores), and keeps the store
 * certificates whose thumbprints match. The matches are then encoded entry by entry and given the
 * CertificateListSampleV2 header.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.AgentHandler.Common;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Business;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    /// <summary>
    /// Collects the sample on demand: it keeps no state between calls apart from the injected
    /// services and the SampleObject property, which the code shown here never reads or writes.
    /// </summary>
    public class CertificateListSample : ICertificateListSample, IInterrogatorSample
    {
        /// <summary>
        /// handler instance
        /// </summary>
        private readonly IUnifiedHandler unifiedHandler;

        /// <summary>
        /// helper instance
        /// </summary>
        private readonly IHelper helper;

        /// <summary>
        /// logger instance
        /// </summary>
        private readonly ILogger<CertificateListSample> logger;

        /// <summary>
        /// featureHelper instance
        /// </summary>
        private readonly IFeatureHelper featureHelper;

        /// <summary>
        /// object that stores the certificate list sample
        /// </summary>
        public object SampleObject { get; set; }

        /// <summary>
        /// Business class
        /// </summary>
        private readonly IUserMapBusiness userMapBusiness;
        /// <summary>
        /// Used to resolve the profile and profile-group business services each time
        /// GetCertificateFromProfileAsync runs, rather than taking them in the constructor.
        /// </summary>
        private readonly IServiceProvider serviceProvider;
        /// <summary>
        /// Opens a store and returns its certificates, kept behind an interface so the store read
        /// can be replaced when this class is constructed through the internal constructor.
        /// </summary>
        private readonly ICertificateListSampleX509Certificate2CollectionReader certificateCollectionReader;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="unifiedHandler">agent business object</param>
        /// <param name="featureHelper">feature helper model</param>
        /// <param name="helper">helper object model</param>
        /// <param name="userMapBusiness">profile business object</param>
        /// <param name="logger">logger instance</param>
        public CertificateListSample(IUnifiedHandler unifiedHandler, IFeatureHelper featureHelper, IHelper helper, IUserMapBusiness userMapBusiness, ILogger<CertificateListSample> logger)
            : this(unifiedHandler, featureHelper, helper, userMapBusiness, logger, ServiceProviderHandle.ServiceProvider, new CertificateListSampleX509Certificate2CollectionReader())
        {
        }
        
        /// <summary>
        /// Takes every dependency explicitly; the public constructor forwards here with the global
        /// ServiceProviderHandle.ServiceProvider and a new
        /// CertificateListSampleX509Certificate2CollectionReader.
        /// </summary>
        internal CertificateListSample(IUnifiedHandler unifiedHandler, IFeatureHelper featureHelper, IHelper helper, IUserMapBusiness userMapBusiness, ILogger<CertificateListSample> logger, IServiceProvider serviceProvider, ICertificateListSampleX509Certificate2CollectionReader certificateCollectionReader)
        {
            this.unifiedHandler = unifiedHandler;
            this.featureHelper = featureHelper;
            this.helper = helper;
            this.userMapBusiness = userMapBusiness;
            this.logger = logger;
            this.serviceProvider=serviceProvider;
            this.certificateCollectionReader=certificateCollectionReader;
        }

        /// <summary>
        /// Prepare certificate list samples
        /// </summary>
        /// <returns>sample message</returns>
        public async Task<SampleMessageEntity> PrepareSamplesAsync()
        {
            // Byte array
            //2 bytes - Entire cert entry length(2 + 2 + 2 + 2 + Length of certificate subject + Length of certificate data)
            //2 bytes - Flag(0 -BaseProfile, 1 - Identity)
            //2 bytes - Common name string length
            //2 bytes - Certificate data length
            //Variable - Certificate Subject
            //Variable - Certificate data

            var sampleMessage = new SampleMessageEntity
            {
                SampleMessage = System.Array.Empty<byte>()
            };

            // An Unknown behaviour is treated as an error and thrown to the caller, unlike the
            // unsupported behaviours below, which produce an empty sample.
            var agentBehaviourType = await unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false);
            if (agentBehaviourType == AgentBehaviourType.Unknown)
            {
                logger.LogDebug ("Skipping Certificate List sample. Agent behavior is Unknown.");
                throw new InvalidOperationException("Agent behavior type is Unknown. Cannot prepare certificate list sample.");
            }

            // OMA-DM agents always get an empty sample, and Windows_Common agents get one only
            // while the RegisteredMode feature is off; the returned message has an empty byte
            // array and no header.
            if (agentBehaviourType.IsOmaDmBehavior() || 
                (agentBehaviourType == AgentBehaviourType.Windows_Common   && 
                !await featureHelper.IsFeatureEnabledAsync("RegisteredMode").ConfigureAwait(false)))
            {
                logger.LogDebug ("Skipping Certificate List sample. Agent behavior is {agentBehaviourType}.", agentBehaviourType);
                return sampleMessage;
            }

            // Any exception from encoding or from adding the header is logged here and rethrown,
            // so the caller sees the failure rather than an empty sample.
            try
            {
                var certificateEntries = await GetCertificateListDetailsAsync().ConfigureAwait(false);

                // A failed profile lookup is logged and swallowed below, so it is handled the same
                // way as finding no matches.
                if (certificateEntries == null || certificateEntries.Count < 1)
                {
                    logger.LogDebug ("No certificates found. Returning empty sample message.");
                    return sampleMessage;
                }

                List<byte> sampleEntries = new List<byte>();
                foreach (var certEntry in certificateEntries)
                {
                    // Each 16-bit field comes from BitConverter, so it is written in the machine's
                    // byte order; the flag is 1 for a certificate whose store copy has a private
                    // key and 0 otherwise.
                    var flag = BitConverter.GetBytes((short)(certEntry.IsIdentity ? 1 : 0));
                    var strCommonName = certEntry.CommonName ?? string.Empty;
                    // The subject is encoded as UTF-8, so its length field counts bytes, not
                    // characters; a null subject becomes a zero-length string.
                    var byteCommonName = Encoding.UTF8.GetBytes(strCommonName);
                    var byteCertificateData = certEntry.CertificateData;
                    var byteCommonNameLength = BitConverter.GetBytes((short)byteCommonName.Length);
                    // Both length fields are taken from the byte arrays themselves, so they always
                    // agree with the bytes appended below.
                    var byteCertificateDataLength = BitConverter.GetBytes((short)byteCertificateData.Length);
                    // Calculate entry length
                    var entryLength = 2 + flag.Length + byteCommonName.Length + byteCertificateData.Length + byteCommonNameLength.Length + byteCertificateDataLength.Length;
                    // The total counts its own two bytes plus the three other 2-byte fields; for
                    // example, a 20-byte subject and 900 bytes of certificate data give 2 + 2 + 20
                    // + 900 + 2 + 2 = 926.
                    var byteEntryLength = BitConverter.GetBytes((short)entryLength);
               
                    // The append order here is the wire order described in the layout comment
                    // above: length, flag, subject length, data length, subject, data.
                    sampleEntries.AddRange(byteEntryLength);
                    sampleEntries.AddRange(flag);
                    sampleEntries.AddRange(byteCommonNameLength);
                    sampleEntries.AddRange(byteCertificateDataLength);
                    sampleEntries.AddRange(byteCommonName);
                    sampleEntries.AddRange(byteCertificateData);
                    logger.LogDebug ("CommonName : {0}, Entry Length : {1}", strCommonName, entryLength);
                }

                logger.LogDebug ("Certificate List sample message length: {0}", sampleEntries.Count);
                // The header is added only once, after every entry has been appended, so the
                // entries form one contiguous body behind it.
                sampleMessage.SampleMessage = sampleEntries.AddHeaderToSample(InterrogatorEnumerations.CertificateListSampleV2);
                logger.LogDebug ("Certificate List sample message with header length: {0}", sampleMessage.SampleMessage.Length);

                return sampleMessage;
            }
            catch (Exception ex)
            {			
                // Logging here and rethrowing with a bare throw keeps the original stack trace for
                // the caller.
                logger.LogError (ex, "Error while preparing the certificate list Sample. ");
                throw;
            }
        }

        /// <summary>
        /// To fetch the certificate list installed on the device
        /// </summary>
        /// <returns>List of CertificateEntry</returns>
        private async Task<List<CertificateEntry>> GetCertificateListDetailsAsync()
        {
            // This empty list is what gets returned when the profile lookup throws, because the
            // assignment below never completes.
            List<CertificateEntry> certList = [];

            try
            {
                // Lookup errors are logged and not rethrown here, so PrepareSamplesAsync cannot
                // tell a failed lookup from a profile set with no installed certificates.
                certList = await GetCertificateFromProfileAsync().ConfigureAwait(false);

                if (certList?.Count > 0)
                {
                    logger.LogDebug ("Certificate Count from profile : {Count}.", certList.Count);
                }
            }
            catch (Exception ex)
            {
                // Logger method
                logger.LogError (ex, "Error while fetching the list of certificates installed on windows desktop."); ;
            }

            return certList;
        }

        /// <summary>
        /// Asynchronously retrieves a list of certificates from the profile associated with the active user.
        /// </summary>
        /// <returns>List of CertificateEntry</returns>
        /// <exception cref="Exception">Thrown if an error occurs while retrieving the certificates.</exception>
        private async Task<List<CertificateEntry>> GetCertificateFromProfileAsync()
        {
            // The active user's SID selects whose profiles are searched.
            string sid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
            List<CertificateEntry> certificateEntriesFromProfile = [];
            // GetService returns null when a service is not registered.
            var profilexBusiness = serviceProvider.GetService<IProfilexBusiness>();
            var profileGroupBusiness = serviceProvider.GetService<IProfileGroupBusiness>();

            // This call sits outside the try below, so its exceptions go to
            // GetCertificateListDetailsAsync rather than the catch below.
            var profilex = await profilexBusiness.SelectAllProfilexAsync(sid).ConfigureAwait(false);
            try
            {
                // Each profile's groups are fetched one at a time, and any exception inside this
                // loop ends the scan of all remaining profiles.
                foreach (var profile in profilex)
                {
                    // Groups are looked up by the profile's CompositeKey, so every profile costs
                    // one extra awaited query.
                    var profileGroups = await profileGroupBusiness.SelectProfileGroupsAsync(profile.CompositeKey).ConfigureAwait(false);
                    foreach (var profileGroupModel in profileGroups)
                    {
                        // Only groups whose Type equals the certificate profile type string are
                        // inspected; all other group types are skipped without a lookup.
                        if (Equals(profileGroupModel.Type, "com.lanvaren.winrt.certificate"))
                        {
                            // The group's settings dictionary supplies the subject, store, store
                            // location, thumbprint and Base64 certificate data parsed by
                            // GetCertEntry.
                            var dictionary = await helper.GetProfileSettingsAsync(profileGroupModel.Id).ConfigureAwait(false);
                            CertificateEntry certificateEntry = GetCertEntry(dictionary);
                            // The group's execution context overrides the StoreLocation setting
                            // read by GetCertEntry; for any other context value, the setting from
                            // the dictionary is kept.
                            if (profileGroupModel.ProfileExecutionContext == ProfileExecutionContext.User)
                            {
                                certificateEntry.UserAccount = true;
                            }
                            else if (profileGroupModel.ProfileExecutionContext == ProfileExecutionContext.System)
                            {
                                certificateEntry.UserAccount = false;
                            }

                            logger.LogDebug ("Validating Certificate from Profile DB  : {CertificateThumbprint}" +
                                           " , {CertificateStore}", certificateEntry.CertificateThumbprint, certificateEntry.CertificateStore);
                            logger.LogDebug ("Certificate store name: {CertificateStoreName}, Store location: {StoreLocation}",
                            certificateEntry.CertificateStore, certificateEntry.UserAccount ? "User" : "Machine");
                            X509Certificate2Collection? certificate2Collection;
                            // User-store certificates must be read as the logged-in user, so for
                            // these entries the thread impersonates that user before the read.
                            if (certificateEntry.UserAccount)
                            {
                                // The token handle is disposed when this block ends, before the
                                // store is read; impersonation is only attempted when the handle
                                // is valid.
                                using (SafeAccessTokenHandle safeTokenHandle = helper.GetLoggedInUserToken())
                                {
                                    if (!safeTokenHandle.IsInvalid)
                                    {
                                        // The result is only logged; the read below goes ahead
                                        // even if impersonation did not succeed.
                                        bool impersonateWorked = CreateProcessAsUserWrapper.ImpersonateLoggedOnUser(safeTokenHandle);
                                        logger.LogDebug ("User impersonation status- {impersonateWorked}.", impersonateWorked);
                                        try
                                        {
                                            // This identity lookup exists for logging only, and
                                            // its failures are caught so they cannot stop the
                                            // store read.
                                            var identity = WindowsIdentity.GetCurrent();
                                            logger.LogDebug ("User context after impersonation - {User}", identity.User);
                                        }
                                        catch (Exception ex)
                                        {
                                            logger.LogError (ex, "Error while getting the Windows Identity after impersonation");
                                        }
                                    }
                                }
                            }
                            // Records whether any store certificate matched, so that a missing
                            // certificate can be logged after the read.
                            bool found = false;
                            try
                            {
                                // User entries read the CurrentUser location and system entries
                                // read LocalMachine; helper.GetStore maps the entry's store value
                                // to the StoreName opened.
                                certificate2Collection = certificateCollectionReader.ReadCertificates(certificateEntry.UserAccount ? StoreLocation.CurrentUser : StoreLocation.LocalMachine, 
                                    helper.GetStore(certificateEntry.CertificateStore), OpenFlags.MaxAllowed);

                                logger.LogDebug ("Certificate count in store {Count}", certificate2Collection?.Count);
                                logger.LogDebug ("Matching Profile and Device Certificate");
                                if (certificate2Collection is not null)
                                {
                                    // Every certificate in the store is compared, so the loop
                                    // keeps going after a match and each matching copy in the
                                    // store adds one entry.
                                    foreach (var certFromStore in certificate2Collection)
                                    {
                                        if (string.Compare(certificateEntry.CertificateThumbprint, certFromStore.Thumbprint, StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            // The output entry is built from the store copy rather
                                            // than from the profile settings, and SubjectName.Name
                                            // is the full distinguished name, not just the common
                                            // name.
                                            certificateEntriesFromProfile.Add(new CertificateEntry { IsIdentity = certFromStore.HasPrivateKey, CommonName = certFromStore.SubjectName.Name, CertificateData = certFromStore.RawData, CertificateThumbprint = certFromStore.Thumbprint});
                                            found = true; 
                                            logger.LogDebug ("Certificate Match Found. Certificate Thumb print: {CertificateThumbprint} ", certificateEntry.CertificateThumbprint);
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // Reverting runs after every user-store read, also when the read or
                                // the matching throws, so the thread never stays impersonating.
                                if(certificateEntry.UserAccount)
                                {
                                    CreateProcessAsUserWrapper.RevertToSelf();
                                }
                            }

                            // A profile certificate that is absent from its store is only logged
                            // and adds nothing to the result.
                            if(!found)
                            {
                                logger.LogDebug ("Certificate Match Not found in device for {CommonName} Certificate Thumb print {CertificateThumbprint} ", certificateEntry.CommonName, certificateEntry.CertificateThumbprint);
                            }
                        }
                    }
                }
                return certificateEntriesFromProfile;
            }
            catch (Exception ex)
            {
                // Because this catch surrounds the whole profile loop, a single bad group, such as
                // invalid Base64 data or an unknown store name, stops the scan there.
                logger.LogError (ex, "GetCertificateFromProfileAsync");
                // The matches found before the error are kept.
                return certificateEntriesFromProfile;
            }
        }

        /// <summary>
        /// Turns a profile group's settings into the expected certificate description, which is
        /// used only to pick the store and the thumbprint to look for.
        /// </summary>
        private CertificateEntry GetCertEntry(Dictionary<string, string> dictionary)
        {
            // TryGetValue leaves each missing key's value as null, so a missing setting reaches
            // the entry below as a null field.
            dictionary.TryGetValue("CertificateSubjectName", out string commonName); 
            dictionary.TryGetValue("CertificatePublicKey", out string strPublicKey);
            dictionary.TryGetValue("StoreLocation", out string userAccountStr);
            dictionary.TryGetValue(nameof(CertificateEntry.CertificateStore), out string strCertStore);
            _ = dictionary.TryGetValue(nameof(CertificateEntry.CertificateThumbprint), out string certificateThumbprint);
            _ = dictionary.TryGetValue(nameof(CertificateEntry.CertificateData), out string encodedData);

            // A numeric store value is cast straight to CertificateStore; for example, "my" is not
            // numeric and goes through GetCertificateStore, which returns Personal.
            if (!int.TryParse(strCertStore, out int certStore))
            {
                certStore = (int)GetCertificateStore(strCertStore);
            }
            // IsIdentity is always true here, and UserAccount is true only when StoreLocation
            // equals "user" ignoring case; Convert.FromBase64String throws if the encoded data is
            // missing or is not valid Base64.
            return new CertificateEntry
            {
                CommonName = commonName,
                PublicKey = strPublicKey,
                IsIdentity = true,
                UserAccount = string.Compare("user", userAccountStr, ignoreCase: true) == 0,
                CertificateStore = (CertificateStore)certStore,
                CertificateThumbprint = certificateThumbprint,
                CertificateData = Convert.FromBase64String(encodedData)
            };
        }

        /// <summary>
        /// Maps the store names used in settings to CertificateStore values, ignoring case through
        /// ToUpperInvariant.
        /// </summary>
        private static CertificateStore GetCertificateStore(string certificateStore)
        {
            switch (certificateStore.ToUpperInvariant())
            {
                case "MY":
                    return CertificateStore.Personal;

                case "ROOT":
                    return CertificateStore.TrustedRoot;

                case "CA":
                    return CertificateStore.Intermediate;

                case "TRUSTEDPUBLISHER":
                    return CertificateStore.TrustedPublishers;

                case "TRUSTEDPEOPLE":
                    return CertificateStore.TrustedPeople;

                default:
                    // An unsupported name throws ArgumentException, and that exception reaches the
                    // catch in GetCertificateFromProfileAsync through GetCertEntry.
                    throw new ArgumentException($"Invalid Certificate store: {certificateStore}. " +
                        "Supported values are: MY, ROOT, CA, TRUSTEDPUBLISHER, TRUSTEDPEOPLE.");
            }
        }

        /// <summary>
        /// Serves both as the expected certificate taken from profile settings and as a matched
        /// store certificate; matched entries set only CommonName, CertificateData, IsIdentity and
        /// CertificateThumbprint.
        /// </summary>
        public class CertificateEntry
        {
            public string CommonName { get; set; }

            public byte[] CertificateData { get; set; }

            /// <summary>
            /// For profile entries this is always true; for matched entries it reflects whether the
            /// store copy has a private key, and it becomes the flag written into the sample.
            /// </summary>
            public bool IsIdentity { get; set; }

            public string PublicKey { get; set; }

            public CertificateStore CertificateStore { get; set; }

            /// <summary>
            /// Selects the CurrentUser store location, with impersonation, when true and
            /// LocalMachine when false.
            /// </summary>
            public bool UserAccount { get; set; }

            public string CertificateThumbprint { get; set; }
        }
    }
}
