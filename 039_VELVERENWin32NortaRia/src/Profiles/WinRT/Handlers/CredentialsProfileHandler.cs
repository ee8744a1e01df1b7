/*
 * Installs and removes certificate credentials in Windows certificate stores. A credential entity
 * comes from one of three sources: parsed from a Characteristic, deserialized from an IPC request,
 * or rebuilt from stored settings for a profile group id. Every install path ends in
 * InstallProfileFromEntity. For user-scoped entities, both install and removal impersonate the
 * logged-on user before touching a store. Finally blocks call RevertToSelf so the thread's
 * identity is restored whether the work succeeds or throws. Removal finds one certificate by
 * thumbprint and deletes every certificate in the chain built for it.
 */
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.SafeHandles;
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using CertificateStore = VELVEREN.Win32.NortaRia.ProfileEntity.WinRT.CertificateStore;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
    /// <summary>
    /// Turns credential profile entities into store operations; the constructor only keeps its
    /// collaborators, and all state used by each call comes from the entity passed in or fetched.
    /// </summary>
    public class CredentialsProfileHandler : VELVEREN.Win32.Agent.Entity.Profiles.IProfileHandler
    {
        private readonly VELVEREN.Win32.Agent.Entity.Profiles.IParserHelper parserHelper;

        private readonly VELVEREN.Win32.NortaRia.Profiles.Handlers.IProfileHelper profileHelper;

        private readonly VELVEREN.Win32.Utilities.GenericHelper.IHelper helper;

        private readonly ILogger<CredentialsProfileHandler> logger;

        private readonly IProfileGroupBusiness profileGroupBusiness;

        public CredentialsProfileHandler(VELVEREN.Win32.Agent.Entity.Profiles.IParserHelper parserHelper, VELVEREN.Win32.NortaRia.Profiles.Handlers.IProfileHelper profileHelper, VELVEREN.Win32.Utilities.GenericHelper.IHelper helper, ILogger<CredentialsProfileHandler> logger, IProfileGroupBusiness profileGroupBusiness)
        {
            this.parserHelper = parserHelper;
            this.profileHelper = profileHelper;
            this.helper = helper;
            this.logger = logger;
            this.profileGroupBusiness = profileGroupBusiness;
        }

        /// <summary>
        /// The parser result is cast to CredentialProfileEntity, so a different entity type throws
        /// InvalidCastException. That exception, like any install failure, is logged and reported
        /// as Failed.
        /// </summary>
        public Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            try
            {
                CredentialProfileEntity credentialsProfileEntity = (CredentialProfileEntity)parserHelper.GetProfileEntity(characteristic);
                return Task.FromResult(InstallProfileFromEntity(credentialsProfileEntity));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return Task.FromResult(new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.Failed
                });
            }
            finally
            {
                // Runs on every outcome, so no impersonation begun during the install outlives
                // this call, even when the exception happened before the inner finally ran.
                CreateProcessAsUserWrapper.RevertToSelf();
            }
        }

        /// <summary>
        /// GetCredentialsProfileEntityAsync returns null when no profile group record exists for
        /// the id; that case is reported as Failed without attempting any install.
        /// </summary>
        public async Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
        {
            try
            {
                var credentialsProfileEntity = await GetCredentialsProfileEntityAsync(profileGroupId).ConfigureAwait(false);
                if (credentialsProfileEntity == null)
                {
                    return new ExecutionResult()
                    {
                        ExecutionStatus = ExecutionStatus.Failed
                    };
                }
                return InstallProfileFromEntity(credentialsProfileEntity);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Failed
                };
            }
            finally
            {
                CreateProcessAsUserWrapper.RevertToSelf();
            }
        }

        public Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Success requires that exactly one certificate with the entity's thumbprint is found and
        /// its chain removed. No match, several matches, a missing group or an exception all give
        /// Failed. RemoveCertFromStoreLocation reverts impersonation itself, which is why there is
        /// no finally here.
        /// </summary>
        public async Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
        {
            try
            {
                var credentialsProfileEntity = await GetCredentialsProfileEntityAsync(profileGroupId).ConfigureAwait(false);
                if (credentialsProfileEntity == null)
                {
                    return new ExecutionResult()
                    {
                        ExecutionStatus = ExecutionStatus.Failed
                    };
                }

                var removed = RemoveCertFromStoreLocation(credentialsProfileEntity);

                return new ExecutionResult()
                {
                    ExecutionStatus = removed ? ExecutionStatus.Success : ExecutionStatus.Failed
                };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Failed
                };
            }
        }

        /// <summary>
        /// RequestObject is turned back into text and read as JSON for a CredentialProfileEntity.
        /// Bad JSON, or an entity that fails to install, is logged and returned as Failed instead
        /// of throwing to the IPC caller.
        /// </summary>
        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity)
        {
            try
            {
                var credentialProfileEntity = JsonConvert.DeserializeObject<CredentialProfileEntity>(ipcProfileEntity.RequestObject.ToString());
                return Task.FromResult(InstallProfileFromEntity(credentialProfileEntity));
            }
            catch (Exception ex)
            {
                logger.LogError("{Exception}", ex);
                return Task.FromResult(new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Failed
                });
            }
        }

        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Loads the PFX only to read its subject distinguished name, for example "CN=Device,
        /// O=Org". Bad base64, a wrong password or a failed cast all give an empty string.
        /// </summary>
        public string GetCertificateName(Characteristic characteristic)
        {
            try
            {
                CredentialProfileEntity credentialsProfileEntity = (CredentialProfileEntity)parserHelper.GetProfileEntity(characteristic);
                using (var certificate = new X509Certificate2(Convert.FromBase64String(credentialsProfileEntity.CertificateData),
                    credentialsProfileEntity.CertificatePassword))
                {
                    return certificate.SubjectName.Name;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to fetch the certificate name");
                return string.Empty;
            }
        }

        #region private methods

        /// <summary>
        /// Reaching the return means the install did not throw, so the result is always Success
        /// here. Failures surface as exceptions that the public callers convert to Failed.
        /// </summary>
        private ExecutionResult InstallProfileFromEntity(CredentialProfileEntity credentialsProfileEntity)
        {
            InstallCertAtStoreLocation(credentialsProfileEntity);
            return new ExecutionResult()
            {
                ExecutionStatus = ExecutionStatus.Success
            };
        }

        /// <summary>
        /// Imports the whole PFX chain. The certificate whose subject matches the one the
        /// X509Certificate2 constructor loads goes to the configured store, and every other
        /// certificate goes to the Root store of the same location.
        /// </summary>
        private void InstallCertAtStoreLocation(CredentialProfileEntity credentialEntity)
        {
            string errorResponse = string.Empty;
            try
            {
                // The same bytes are decoded once and reused: first to read the selected
                // certificate's subject, then for the full collection import below.
                byte[] certificateBytesWithChain = Convert.FromBase64String(credentialEntity.CertificateData);
                string certificatePublicInformation = string.Empty;
                using (X509Certificate2 certificate = new X509Certificate2(certificateBytesWithChain, credentialEntity.CertificatePassword))
                {
                    certificatePublicInformation = certificate.Subject;
                }
                // These defaults apply to User and to any location value other than Machine, so an
                // unrecognised location is installed per user without impersonation.
                var certificateLocation = StoreLocation.CurrentUser;
                var keyStorageFlag = X509KeyStorageFlags.UserKeySet;

                logger.LogDebug("Store Location :{StoreLocation} ", credentialEntity.StoreLocation);
                if (credentialEntity.StoreLocation == CertificateLocation.User)
                {
                    // The token handle is disposed when this block ends, but the thread keeps
                    // impersonating until RevertToSelf in the finally block, so the store work
                    // below runs as the logged-on user.
                    using (SafeAccessTokenHandle safeAccessTokenHandle = helper.GetLoggedInUserToken())
                    {
                        var impersonateSuccessful = CreateProcessAsUserWrapper.ImpersonateLoggedOnUser(safeAccessTokenHandle);
                        certificateLocation = StoreLocation.CurrentUser;
                        // Throwing here skips the import entirely; the finally block still reverts
                        // and the outer callers return Failed.
                        if (!impersonateSuccessful)
                        {
                            logger.LogError("Impersonation failed");
                            throw new InvalidOperationException("Impersonation failed");
                        }
                    }
                }
                else if (credentialEntity.StoreLocation == CertificateLocation.Machine)
                {
                    certificateLocation = StoreLocation.LocalMachine;
                    keyStorageFlag = X509KeyStorageFlags.MachineKeySet;
                }

                // PersistKeySet keeps imported private keys after the collection is released, and
                // Exportable allows them to be exported later. keyStorageFlag places keys in the
                // user or machine key container to match the store location.
                var xc509Certificate2Collection = new X509Certificate2Collection();
                xc509Certificate2Collection.Import(certificateBytesWithChain, credentialEntity.CertificatePassword,
                    X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet | keyStorageFlag);

                logger.LogDebug("Collection Size : {Count}", xc509Certificate2Collection.Count);
                foreach (X509Certificate2 certificate in xc509Certificate2Collection)
                {
                    // The subject test is case-insensitive. For a PFX holding CN=Device plus its
                    // issuer CN=Issuing CA, the Device certificate goes to the configured store,
                    // and the issuer goes to Root even when it is an intermediate.
                    if (string.Compare(certificatePublicInformation, certificate.Subject, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        using (X509Store x509Store = new X509Store(GetStore(credentialEntity.CertificateStore), certificateLocation))
                        {
                            // MaxAllowed opens the store with the highest access the current
                            // identity has, which can differ between the service account and the
                            // impersonated user.
                            x509Store.Open(OpenFlags.MaxAllowed);
                            x509Store.Add(certificate);
                            x509Store.Close();
                        }
                    }
                    else
                    {
                        using (X509Store x509Store = new X509Store(StoreName.Root, certificateLocation))
                        {
                            x509Store.Open(OpenFlags.MaxAllowed);
                            x509Store.Add(certificate);
                            x509Store.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // errorResponse is filled only on this path, so the finally block logs the full
                // exception text only after a failure. The rethrow lets the caller decide the
                // result.
                logger.LogError(ex, "Installation of certificate failed.");
                errorResponse += ex.ToString();
                throw;
            }
            finally
            {
                // Runs after success, after a failed impersonation and after import or store
                // errors alike.
                CreateProcessAsUserWrapper.RevertToSelf();
                if (!string.IsNullOrEmpty(errorResponse))
                {
                    logger.LogError("error={error}", errorResponse);
                }
            }
        }

        /// <summary>
        /// Returns true only when exactly one certificate matches the thumbprint. Exceptions are
        /// logged and turned into false rather than propagated.
        /// </summary>
        private bool RemoveCertFromStoreLocation(CredentialProfileEntity credentialEntity)
        {
            try
            {
                bool removed = false;
                StoreName storeName = GetStore(credentialEntity.CertificateStore);
                // Any location other than User maps to LocalMachine, so removal targets the
                // machine store for every non-user value.
                StoreLocation storeLocation = GetStoreLocation(credentialEntity.StoreLocation);
                string certificateInfo = string.Format("Certificate with Thumbprint: {0} from Store: {1} at Location: {2}.",
                    credentialEntity.CertificateThumbprint, storeName, storeLocation);

                logger.LogDebug("Attempting to remove {certificateInfo}", certificateInfo);

                // Only user-scoped entities impersonate, which makes CurrentUser refer to the
                // logged-on user's stores while the removal runs.
                if (credentialEntity.StoreLocation == CertificateLocation.User)
                {
                    using (SafeAccessTokenHandle safeAccessTokenHandle = helper.GetLoggedInUserToken())
                    {
                        if (!CreateProcessAsUserWrapper.ImpersonateLoggedOnUser(safeAccessTokenHandle))
                        {
                            logger.LogError("Impersonation failed.");
                            throw new InvalidOperationException("Impersonation failed.");
                        }
                    }
                }

                using (X509Store x509Store = new X509Store(storeName, storeLocation))
                {
                    x509Store.Open(OpenFlags.MaxAllowed);

                    // validOnly false lets expired or untrusted certificates match too, so a
                    // certificate installed earlier can still be removed after it lapses.
                    X509Certificate2Collection foundCertificates = x509Store.Certificates.Find(
                        X509FindType.FindByThumbprint, credentialEntity.CertificateThumbprint, validOnly: false);

                    if (foundCertificates.Count == 1)
                    {
                        logger.LogDebug("Found {certificateInfo}", certificateInfo);

                        // The Build result is not checked; whatever elements the chain contains,
                        // beginning with the found certificate and followed by any issuers it
                        // reached, are all removed from this one store.
                        using (X509Chain ch = new X509Chain())
                        {
                            ch.Build(foundCertificates[0]);
                            X509Certificate2Collection certificatesToDelete = new X509Certificate2Collection();

                            foreach (var chainElement in ch.ChainElements)
                            {
                                certificatesToDelete.Add(chainElement.Certificate);
                            }

                            x509Store.RemoveRange(certificatesToDelete);
                        }
                        removed = true;
                    }
                    else
                    {
                        logger.LogDebug("Cannot find {certificateInfo}", certificateInfo);
                    }
                }

                logger.LogDebug("{removed} {info}", removed ? "Successfully removed" : "Unable to remove", certificateInfo);
                return removed;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return false;
            }
            finally
            {
                CreateProcessAsUserWrapper.RevertToSelf();
            }
        }

        /// <summary>
        /// Unlisted store values, including the personal store, fall back to My. For example,
        /// Intermediate maps to CertificateAuthority and UnTrustedCertificates maps to Disallowed.
        /// </summary>
        private StoreName GetStore(CertificateStore certificateStore)
        {
            StoreName storeName = StoreName.My;
            switch (certificateStore)
            {
                case CertificateStore.TrustedPeople:
                    storeName = StoreName.TrustedPeople;
                    break;
                case CertificateStore.TrustedPublishers:
                    storeName = StoreName.TrustedPublisher;
                    break;
                case CertificateStore.TrustedRoot:
                    storeName = StoreName.Root;
                    break;

                case CertificateStore.UnTrustedCertificates:
                    storeName = StoreName.Disallowed;
                    break;

                case CertificateStore.Intermediate:
                    storeName = StoreName.CertificateAuthority;
                    break;
            }
            return storeName;
        }

        /// <summary>
        /// The mapping is binary: User gives CurrentUser and every other value gives LocalMachine.
        /// </summary>
        private StoreLocation GetStoreLocation(CertificateLocation certificateLocation)
        {
            return certificateLocation == CertificateLocation.User ? StoreLocation.CurrentUser : StoreLocation.LocalMachine;
        }

        /// <summary>
        /// Settings are parsed before the group is looked up, so parse errors throw even for a
        /// missing group. A missing group returns null, which both callers treat as Failed.
        /// </summary>
        private async Task<CredentialProfileEntity> GetCredentialsProfileEntityAsync(string profileGroupId)
        {
            CredentialProfileEntity credentialProfileEntity;
            var customData = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
            // The profile type identifier is fixed, so the stored settings are always parsed as a
            // certificate profile regardless of the group.
            credentialProfileEntity = (CredentialProfileEntity)parserHelper.ParseProfileEntity("com.lanvaren.winrt.certificate", customData);
            var profileGroup = await profileGroupBusiness.SelectProfileGroupByIDAsync(profileGroupId).ConfigureAwait(false);
            if (profileGroup == null)
            {
                logger.LogDebug("Unable to get certificate profile to uninstall for {ProfileGroupId}", profileGroupId);
                return null;
            }
            logger.LogDebug("profile details fetched : name {0}, profileId {1} and Execution Context {2}", profileGroup.Name, profileGroup.ProfileId, profileGroup.ProfileExecutionContext);
            // The group's execution context overrides any location in the parsed settings; its
            // numeric value is cast directly, so the two enumerations must share numbering for
            // User and Machine.
            credentialProfileEntity.StoreLocation = (CertificateLocation)profileGroup.ProfileExecutionContext;
            return credentialProfileEntity;
        }

        #endregion private methods

    }
}
