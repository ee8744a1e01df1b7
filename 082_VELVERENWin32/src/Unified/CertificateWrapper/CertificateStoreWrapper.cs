/*
 * Looks up a certificate in a Windows certificate store by exact issuer name and a UDID substring
 * of the subject. For a CurrentUser store, it first impersonates the logged-in user, so the user's
 * store is read instead of the process's own. The opened store is kept in a field between calls:
 * FindBy replaces it, GetAll reads it, and Close or Dispose releases it. Impersonation is reverted
 * in a finally block on every exit from FindBy.
 */
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using Microsoft.Extensions.Logging;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;

namespace VELVEREN.Win32.Unified.CertificateWrapper
{
    public class CertificateStoreWrapper : ICertificateStoreWrapper, IDisposable
    {
        private readonly ICreateProcessAsUserWrapper createProcessAsUserWrapper;

        private readonly IHelper helper;

        private readonly ILogger<CertificateStoreWrapper> logger;

        private X509Store store;


        private bool disposed = false;

        public CertificateStoreWrapper(
            ICreateProcessAsUserWrapper createProcessAsUserWrapper,
            IHelper helper,
            ILogger<CertificateStoreWrapper> logger)
        {
            this.createProcessAsUserWrapper = createProcessAsUserWrapper;
            this.helper = helper;
            this.logger = logger;
        }


        public X509Certificate2 FindBy(
            StoreName storeName,
            StoreLocation storeLocation,
            string value,
            string udid)
        {
            try
            {
                // Closing first releases the store from the previous call, so at most one store is
                // held at a time.
                Close();
                this.store = new X509Store(storeName, storeLocation);

                // Impersonation happens only for CurrentUser and only with a valid token;
                // otherwise the store opens in the process's own context. Disposing the token
                // handle does not end the impersonation; it lasts until RevertToSelf in the
                // finally block.
                if (storeLocation == StoreLocation.CurrentUser)
                {
                    using (var userToken = helper.GetLoggedInUserToken())
                    {
                        if (!userToken.IsInvalid)
                        {
                            logger.LogDebug("Accessing store in user context.");
                            var status = CreateProcessAsUserWrapper.ImpersonateLoggedOnUser(userToken);
                            logger.LogDebug("User impersonation status- {0}.", status);
                            var identity = WindowsIdentity.GetCurrent();
                            logger.LogDebug("User context after impersonation - {0}", identity.User);
                        }
                    }
                }

                this.store.Open(OpenFlags.ReadOnly);
                foreach (var certificate in this.store.Certificates)
                {
                    // The issuer must match exactly, while the subject only needs to contain the
                    // udid text, and the first certificate in store order that satisfies both is
                    // returned.
                    if (certificate.IssuerName.Name == value &&
                        certificate.Subject.Contains(udid))
                    {
                        // The certificate is returned while the store stays open. The store is
                        // closed only by the next FindBy, Close or Dispose.
                        return certificate;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError("Error While searching certificate {0}", ex);
            }
            finally
            {
                // This runs on every exit, including the early return and the LocalMachine
                // searches where nothing was impersonated.
                CreateProcessAsUserWrapper.RevertToSelf();
            }

            // Null means either no match or an error that was logged above.
            return null;
        }

        public X509Certificate2Collection GetAll()
        {
            // This reads the store left open by the last FindBy. After Close or Dispose the field
            // is null.
            return this.store.Certificates;
        }

        public void Close()
        {
            if (store != null)
            {
                logger.LogDebug("store closed");
                this.store.Close();
                this.store.Dispose();
                this.store = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing after the first.
            if (this.disposed)
            {
                return;
            }

            Close();

            disposed = true;
        }
    }
}
