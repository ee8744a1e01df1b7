/*
 * Keeps a hub's certificate authority, a default client certificate and per-location client
 * certificates or secrets in one named data-cache store, and checks connecting clients against
 * them. The single shared instance holds the loaded CA and an in-memory DefaultCert that mirrors
 * the cache. InitializeClientCerts (or ExportCaCert) loads or creates the CA before client certs
 * are issued. Records are named ca_cert, default_cert, or clientCert_ plus a location. A stored
 * client record's CaCert field carries that client's secret, and lookups replace it with the CA
 * PEM before returning. VerifyClientCertAsync checks a connect request against the stored record
 * or, if none exists, against the default cert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Security;
using EvviNo.Hub.Sdk.ClientPlatform.Host.DataCache;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host
{
    public class CertUtils
    {
        /// <summary>
        /// Name of the cache store that holds every record below. CreateCaCert drops the whole
        /// store, which removes the client records with it.
        /// </summary>
        public const string HubCertStoreName = "$hubCertStore";
        /// <summary>
        /// Record that holds the CA bytes. InitializeClientCerts also refuses it as a client
        /// location.
        /// </summary>
        public const string CaCertDataName = "ca_cert";
        /// <summary>
        /// Validity in days for the CA and for issued client certs when callers give no value.
        /// </summary>
        public const int DefaultExpires = 365;
        /// <summary>
        /// Distinguished-name prefix shared by the CA and every issued leaf. CreateLeafSubjectName
        /// appends the CN.
        /// </summary>
        private const string CommonInfo = "C=US, O=ExampleOrg, OU=WS1Hub";
        /// <summary>
        /// Prepended to a location to form its record name. For example, location kiosk1 is stored
        /// as clientCert_kiosk1, and CleanupCerts strips the prefix by its length.
        /// </summary>
        private const string ClientCertNamePrefix = "clientCert_";
        /// <summary>
        /// Record name, without the client prefix, that UpdateDefaultCert writes. A client key with
        /// this name is also treated as the default entry.
        /// </summary>
        private const string DefaultCertName = "default_cert";
        /// <summary>
        /// The loaded or created CA. It is null until InitializeCaCert, LoadCaCert or CreateCaCert
        /// runs, and null again after Reset disposes it.
        /// </summary>
        private X509Certificate2 _caCert;

        /// <summary>
        /// Lazy creates the single instance on first access. The private constructor prevents any
        /// other instance.
        /// </summary>
        private static readonly Lazy<CertUtils> _instance = new Lazy<CertUtils>(() => new CertUtils());
        public static CertUtils Instance => _instance.Value;

        /// <summary>
        /// Evaluates to C=US, O=ExampleOrg, OU=WS1Hub, CN=HubClientPlatformCA. It is used both as
        /// the CA subject and as the issuer name passed when issuing leaf certs.
        /// </summary>
        public static string CaSubjectName => CreateLeafSubjectName("HubClientPlatformCA");

        private readonly ICacheManager _dataCache = DataCache.CacheManager.Instance;
        /// <summary>
        /// Host name for the certs issued by InitializeClientCerts. The setter maps null or empty
        /// to localhost and strips IPv6 brackets.
        /// </summary>
        private string _hostname = "localhost";
        public string Hostname
        {
            get => _hostname;
            set => _hostname = FixHostname(value);
        }

        /// <summary>
        /// Shared by reference, and methods change its fields rather than replacing it. CaCert
        /// holds the CA PEM, while ClientCert and ClientKey hold the default client pair.
        /// </summary>
        public HubCertificate DefaultCert { get; private set; } = new HubCertificate();

        private CertUtils()
        {
        }

        /// <summary>
        /// Installs a CA supplied by setup data. It parses the bytes, stores them raw under ca_cert
        /// so InitializeCaCert can reload them, and publishes the PEM on DefaultCert. Unlike
        /// CreateCaCert, it neither drops the store nor marks it persistent.
        /// </summary>
        public void LoadCaCert(byte[] caCertBytes)
        {
            Utils.Logger.LogDebug("Host | CertUtils | {currentMethod}", Utils.GetCurrentMethod());
            _caCert = X509Utils.LoadCertificateFromBytes(caCertBytes);
            if (_caCert == null)
            {
                throw new Exception("Could not load ca cert from setup data");
            }

            DataCache.CacheManager.Instance.SetCacheData(HubCertStoreName, CaCertDataName, caCertBytes);
            DefaultCert.CaCert = _caCert.ExportToPEM();
        }

        /// <summary>
        /// _SetCacheData logs and swallows errors, so the caller never sees a failed save.
        /// </summary>
        public void SaveClientCert(string location, HubCertificate clientCert)
        {
            _SetCacheData(location, clientCert);
        }

        public Task SaveClientCertAsync(string location, HubCertificate clientCert)
        {
            Utils.Logger.LogDebug("Host | CertUtils | {currentMethod}", Utils.GetCurrentMethod());
            return _SetCacheDataAsync(location, clientCert);
        }

        private void _SetCacheData<T>(string location, T clientCert)
        {
            try
            {
                DataCache.CacheManager.Instance.SetCacheData(HubCertStoreName, ClientCertNamePrefix + location, clientCert);
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | CertUtils | {currentMethod} | {location}", Utils.GetCurrentMethod(), location);
            }
        }

        /// <summary>
        /// Only exceptions thrown before the task is returned are caught here. A failure inside the
        /// returned task reaches whoever awaits it, and -1 marks a synchronous failure.
        /// </summary>
        private Task<int> _SetCacheDataAsync<T>(string location, T clientCert)
        {
            try
            {
                return DataCache.CacheManager.Instance.SetCacheDataAsync(HubCertStoreName, ClientCertNamePrefix + location, clientCert);
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | CertUtils | {currentMethod} | {location}", Utils.GetCurrentMethod(), location);
            }

            return Task.FromResult(-1);
        }

        /// <summary>
        /// A read error is logged and turned into default (null). Callers therefore treat it like a
        /// missing record and fall back to the default cert.
        /// </summary>
        private T _GetCacheData<T>(string location)
        {
            try
            {
                return DataCache.CacheManager.Instance.GetCacheData<T>(HubCertStoreName, ClientCertNamePrefix + location);
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | CertUtils | {currentMethod} | {location}", Utils.GetCurrentMethod(), location);
            }

            return default;
        }

        /// <summary>
        /// As with the async setter, only synchronous throws become a null result.
        /// </summary>
        private Task<T> _GetCacheDataAsync<T>(string location)
        {
            try
            {
                return DataCache.CacheManager.Instance.GetCacheDataAsync<T>(HubCertStoreName, ClientCertNamePrefix + location);
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | CertUtils | {currentMethod} | {location}", Utils.GetCurrentMethod(), location);
            }

            return Task.FromResult<T>(default);
        }


        /// <summary>
        /// Copies the new pair into DefaultCert, normalizing only the cert's newlines, then
        /// persists the unmodified object under default_cert. DefaultCert.CaCert is left untouched.
        /// If persisting throws, the in-memory fields have already changed.
        /// </summary>
        private void UpdateDefaultCert(HubCertificate newCert)
        {
            try
            {
                Utils.Logger.LogDebug("Host | CertUtils | {currentMethod}", Utils.GetCurrentMethod());
                DefaultCert.ClientCert = UpdateCertFormat(newCert.ClientCert);
                DefaultCert.ClientKey = newCert.ClientKey;
                DataCache.CacheManager.Instance.SetCacheData(HubCertStoreName, DefaultCertName, newCert);
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | CertUtils | {currentMethod}", Utils.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Converts CRLF to LF so PEM text from different platforms compares equal, and null stays
        /// null. For example, "a\r\nb" becomes "a\nb".
        /// </summary>
        public string UpdateCertFormat(string value)
        {
            return value?.Replace("\r\n", "\n");
        }

        /// <summary>
        /// Prepares certs for the configured clients and returns the ones it resolved. Clients that
        /// use remote assemblies, and clients that have a secret but no certs, are skipped and not
        /// returned. Stored records that match no client key are deleted at the end.
        /// </summary>
        public IList<HubCertificate> InitializeClientCerts(IDictionary<string, ClientSecurity> clients = null, bool refreshClientCerts = false, int expiresDays = DefaultExpires)
        {
            Utils.Logger.LogDebug("Host | CertUtils | {currentMethod}", Utils.GetCurrentMethod());
            var ret = new List<HubCertificate>();


            if (clients != null && clients.Count > 0)
            {
                // When every client gets its assembly remotely, no cert is needed. The CA is not
                // even created, and an empty list is returned.
                if (clients.All(x => x.Value?.RemoteAssemblyInfo != null))
                {
                    Utils.Logger.LogDebug("Host | CertUtils | {currentMethod} - No client use certs. Skipping CA creation.", Utils.GetCurrentMethod());
                    return ret;
                }
            }

            // The CA must exist before any cert is issued. The default pair is then cleared so
            // that a default entry below can set it without tripping the duplicate check.
            InitializeCaCert();
            DefaultCert.ClientCert = string.Empty;
            DefaultCert.ClientKey = string.Empty;
            if (clients == null || clients.Count == 0)
            {
                // ClientCert was emptied just above, so this condition holds and a fresh default
                // cert is issued for the current hostname on each call.
                if (refreshClientCerts || DefaultCert == null || DefaultCert.ClientCert.IsNullOrEmpty())
                {
                    // no clients configured so lazy load one cert.
                    var cert = CreateClientCert(_caCert, _hostname, expiresDays: expiresDays);
                    UpdateDefaultCert(cert);
                }

                ret.Add(DefaultCert);
                return ret;
            }

            foreach (var entry in clients)
            {
                var client = entry.Value;
                // ca_cert is reserved as a record name, so it is refused as a location.
                if (entry.Key == CaCertDataName)
                    throw new ArgumentException("Location name not allowed.");

                var cert = client?.Certs;

                // remote assemblies are not preloaded from server. its from client.
                if (client?.RemoteAssemblyInfo != null)
                    continue;

                // A client with a secret but no certs authenticates by secret only and gets no
                // record here.
                if (cert == null && client != null)
                {
                    if (client.ClientSecret?.Length > 0)
                        continue;
                }

                // A key of * or default_cert with a full cert and key makes that pair the default.
                // A second such entry throws because DefaultCert.ClientCert is already set by
                // then. A default key without a full pair falls to the else branch and is stored
                // like any other location.
                var isDefault = entry.Key == "*" || entry.Key == DefaultCertName;
                if (isDefault && cert != null && !cert.ClientCert.IsNullOrEmpty() && !cert.ClientKey.IsNullOrEmpty())
                {
                    if (!DefaultCert.ClientCert.IsNullOrEmpty())
                    {
                        throw new ArgumentException("Default cert already set");
                    }

                    UpdateDefaultCert(cert);
                    ret.Add(DefaultCert);
                }
                else
                {
                    if (cert == null)
                    {
                        // A client with no certs supplied gets a secret-only record, its existing
                        // stored cert, or a newly issued one.
                        cert = LoadOrCreateClientCert(entry, _hostname, expiresDays);
                    }
                    else
                    {
                        // Supplied certs are stored with any missing half filled from the default
                        // pair, and with the client's new secret in CaCert except for the * entry.
                        // The returned list receives the client's own object, not this merged
                        // copy.
                        var newCert = new HubCertificate
                        {
                            ClientCert = client.Certs.ClientCert ?? DefaultCert.ClientCert,
                            ClientKey = client.Certs.ClientKey ?? DefaultCert.ClientKey,
                            CaCert = entry.Key != "*" && !client.NewClientSecret.IsNullOrEmpty() ? client.NewClientSecret : string.Empty
                        };
                        SaveClientCert(entry.Key, newCert);
                    }

                    ret.Add(cert);
                }
            }

            // Runs only when clients were given, because the earlier return skips it.
            CleanupCerts(clients);
            return ret;
        }

        /// <summary>
        /// A client with a new secret is saved as a secret-only record with no cert or key,
        /// replacing any stored cert. Otherwise an existing record is reused, or a cert is issued
        /// from the CA and saved.
        /// </summary>
        private HubCertificate LoadOrCreateClientCert(KeyValuePair<string, ClientSecurity> clientEntry, string hostname, int expiresDays)
        {
            Utils.Logger.LogDebug("Host | CertUtils | {currentMethod} | {hostname} | expired days: {expiredDays}",
                Utils.GetCurrentMethod(), hostname, expiresDays);
            var client = clientEntry.Value;

            HubCertificate ret = null;
            if (client != null && !client.NewClientSecret.IsNullOrEmpty())
            {
                ret = new HubCertificate {CaCert = client.NewClientSecret};
                SaveClientCert(clientEntry.Key, ret);
            }
            else
            {
                ret = _GetCacheData<HubCertificate>(clientEntry.Key);
                if (ret == null)
                {
                    ret = CreateClientCert(_caCert, hostname, expiresDays: expiresDays);
                    if (ret == null)
                    {
                        throw new Exception("Problem creating client cert");
                    }

                    if (client != null)
                    {
                        // NewClientSecret is null or empty on this path, so no secret is recorded.
                        ret.CaCert = client.NewClientSecret;
                    }

                    SaveClientCert(clientEntry.Key, ret);
                }
            }

            return ret;
        }

        /// <summary>
        /// Looks up the location's record first, then the in-memory default as a clone, then the
        /// cached default record, and returns null if none is found. Before a stored record is
        /// returned, its CaCert is overwritten with the CA PEM, replacing the client secret it held
        /// in the cache.
        /// </summary>
        public HubCertificate GetClientCert(string location)
        {
            Utils.Logger.LogDebug("Host | CertUtils | {currentMethod} | {location}", Utils.GetCurrentMethod(), location);
            var cert = _GetCacheData<HubCertificate>(location);
            if (cert == null)
            {
                if (!DefaultCert.ClientCert.IsNullOrEmpty())
                {
                    // The clone keeps callers from changing the shared DefaultCert.
                    return DefaultCert.Clone();
                }

                // _GetCacheData adds the client prefix, so this reads clientCert_default_cert, the
                // record a client keyed default_cert would be saved under.
                cert = _GetCacheData<HubCertificate>(DefaultCertName);
                if (cert == null)
                {
                    return null;
                }
            }

            cert.CaCert = DefaultCert.CaCert;
            return cert;
        }


        /// <summary>
        /// Follows the same lookup order as GetClientCert, but awaits the cache reads.
        /// </summary>
        public async Task<HubCertificate> GetClientCertAsync(string location)
        {
            Utils.Logger.LogDebug("Host | CertUtils | {currentMethod} | {location}", Utils.GetCurrentMethod(), location);
            var cert = await _GetCacheDataAsync<HubCertificate>(location).ConfigureAwait(false);
            if (cert == null)
            {
                if (!DefaultCert.ClientCert.IsNullOrEmpty())
                {
                    Utils.Logger.LogDebug("Host | CertUtils | {currentMethod} | {clientLocation} | Client cert not found. Using default cert.", Utils.GetCurrentMethod(), location);
                    return DefaultCert.Clone();
                }

                Utils.Logger.LogDebug("Host | CertUtils | {currentMethod} | {clientLocation} | Client and Default cert not in memory. Looking in data cache.", Utils.GetCurrentMethod(), location);
                cert = await _GetCacheDataAsync<HubCertificate>(DefaultCertName).ConfigureAwait(false);
                if (cert == null)
                {
                    Utils.Logger.LogDebug("Host | CertUtils | {currentMethod} | {clientLocation} | Default cert not found in cache.", Utils.GetCurrentMethod(), location);
                    return null;
                }
            }
            Utils.Logger.LogDebug("Host | CertUtils | {currentMethod} | {clientLocation} | Returning retrieved client cert.", Utils.GetCurrentMethod(), location);

            cert.CaCert = DefaultCert.CaCert;
            return cert;
        }

        /// <summary>
        /// Returns true only when the cache reports at least one deleted record.
        /// </summary>
        public bool RemoveClientCert(string location)
        {
            Utils.Logger.LogDebug("Host | CertUtils | {currentMethod}", Utils.GetCurrentMethod());
            return DataCache.CacheManager.Instance.DeleteCacheData(HubCertStoreName, ClientCertNamePrefix + location) > 0;
        }

        public async Task<bool> RemoveClientCertAsync(string location)
        {
            Utils.Logger.LogDebug("Host | CertUtils | {currentMethod}", Utils.GetCurrentMethod());
            var ret = await DataCache.CacheManager.Instance.DeleteCacheDataAsync(HubCertStoreName, ClientCertNamePrefix + location)
                .ConfigureAwait(false);
            return ret > 0;
        }

        /// <summary>
        /// Writes the CA twice, as PFX bytes to name.p12 and as PEM text to name.crt. It first
        /// creates or loads the CA if none is loaded.
        /// </summary>
        public void ExportCaCert(string folder, string name)
        {
            Utils.Logger.LogDebug("Host | CertUtils | {currentMethod}", Utils.GetCurrentMethod());
            var file = Path.Combine(folder, name + ".p12");
            var file1 = Path.Combine(folder, name + ".crt");
            InitializeCaCert();
            File.WriteAllBytes(file, _caCert.Export(X509ContentType.Pfx));
            File.WriteAllText(file1, _caCert.ExportToPEM());
        }

        /// <summary>
        /// Writes the pair that GetClientCert resolves for the location, so a location without a
        /// record exports the default pair.
        /// </summary>
        public void ExportClientCert(string location, string folder, string name)
        {
            Utils.Logger.LogDebug("Host | CertUtils | {currentMethod}", Utils.GetCurrentMethod());
            var cert = GetClientCert(location);
            var file = Path.Combine(folder, name + ".crt");
            var file1 = Path.Combine(folder, name + ".key");
            File.WriteAllText(file, cert.ClientCert);
            File.WriteAllText(file1, cert.ClientKey);
        }

        /// <summary>
        /// Returns the stored record when the request matches it. It returns null when the request
        /// holds no credentials while unauthenticated, the default cert when the request matches
        /// that, and null for an authenticated client with nothing stored. The helpers throw
        /// UnauthorizedAccessException on a mismatch.
        /// </summary>
        public async Task<HubCertificate> VerifyClientCertAsync(ConnectRequest connectRequest, HubCertificate requestCert, AuthenticationStatus authenticationStatus)
        {
            Utils.Logger.LogDebug("Host | CertUtils | {clientLocation} | {currentMethod}", connectRequest.Location, Utils.GetCurrentMethod());

            var clientCert = await _GetCacheDataAsync<HubCertificate>(connectRequest.Location).ConfigureAwait(false);
            if (clientCert == null)
            {
                clientCert = VerifyClientCertHandleNotFound(connectRequest, requestCert, authenticationStatus);
            }
            else
            {
                var isValid = VerifyClientCertHandleFound(connectRequest, requestCert, clientCert, authenticationStatus);
                if (!isValid)
                {
                    return null;
                }
                Utils.Logger.LogDebug("Host | CertUtils | {clientLocation} | {currentMethod} | Cert or secret validation succeeded",
                                      connectRequest.Location, Utils.GetCurrentMethod());
            }

            return clientCert;
        }

        /// <summary>
        /// The stored secret, kept in CaCert, must equal the request's ClientSecret and must not be
        /// expired according to HubHost.ClientSecretExpired. After that, a stored cert must equal
        /// the request's cert, and the key is compared only if the request sends one. For example,
        /// a secret-only record "s1" accepts ClientSecret "s1" with no cert at all.
        /// </summary>
        public bool VerifyClientCertHandleFound(ConnectRequest connectRequest, HubCertificate requestCert, HubCertificate clientCert, AuthenticationStatus authenticationStatus)
        {
            var requestClientCert = requestCert?.ClientCert ?? string.Empty;
            var requestClientKey = requestCert?.ClientKey ?? string.Empty;
            string errorMessage = null;
            if (!clientCert.CaCert.IsNullOrEmpty())
            {
                // A null request secret yields null, which is not true, so a missing secret counts
                // as a mismatch.
                if (connectRequest.ClientSecret?.Equals(clientCert.CaCert) != true)
                {
                    errorMessage = "Client secret does not match";
                }

                if (errorMessage == null && HubHost.ClientSecretExpired(clientCert.CaCert, false))
                {
                    errorMessage = "Client secret expired";
                }
            }

            if (errorMessage == null && !clientCert.ClientCert.IsNullOrEmpty())
            {
                if (clientCert.ClientCert?.Equals(requestClientCert) != true ||
                    (!requestClientKey.IsNullOrEmpty() && !requestClientKey.Equals(clientCert.ClientKey)))
                {
                    errorMessage = "Client cert does not match";
                }
            }

            if (errorMessage != null)
            {
                Utils.Logger.LogWarning("Host | CertUtils | {clientLocation} | {currentMethod} | {errorMessage}.",
                                        connectRequest.Location, Utils.GetCurrentMethod(), errorMessage);
                throw new UnauthorizedAccessException(errorMessage);
            }

            // A request with no cert, key or secret passes the checks above only when the record
            // stores neither. With NotAuthenticated, it is refused by returning false rather than
            // by throwing.
            if ((requestClientCert.IsNullOrEmpty() && requestClientKey.IsNullOrEmpty() && connectRequest.ClientSecret.IsNullOrEmpty()) //new client with no client id yet
                && authenticationStatus == AuthenticationStatus.NotAuthenticated)
            {
                Utils.Logger.LogDebug("Host | CertUtils | {clientLocation} | {currentMethod} | Could not verify certs.",
                                      connectRequest.Location, Utils.GetCurrentMethod());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used when the location has no record, so only the default cert can match. Both sides are
        /// normalized to LF before comparing, and the key is optional but must equal the default
        /// key if sent.
        /// </summary>
        public HubCertificate VerifyClientCertHandleNotFound(ConnectRequest connectRequest, HubCertificate requestCert, AuthenticationStatus authenticationStatus)
        {
            var clientCert = requestCert?.ClientCert;
            var clientKey = requestCert?.ClientKey;
            clientCert = UpdateCertFormat(clientCert);
            if (!clientKey.IsNullOrEmpty())
            {
                clientKey = UpdateCertFormat(clientKey);
                // update in case it uses unix newlines.
                DefaultCert.ClientKey = UpdateCertFormat(DefaultCert.ClientKey);
            }

            if (!DefaultCert.ClientCert.IsNullOrEmpty() && DefaultCert.ClientCert.Equals(clientCert))
            {
                if ((clientKey.IsNullOrEmpty() || clientKey?.Equals(DefaultCert.ClientKey) == true))
                {
                    Utils.Logger.LogDebug("Host | CertUtils | {clientLocation} | {currentMethod} | Found valid default cert.",
                                          connectRequest.Location, Utils.GetCurrentMethod());
                    return DefaultCert;
                }
            }

            // An AuthenticatedClient with no stored cert is tolerated and null is returned. Any
            // other status throws, reporting both cert lengths for diagnosis.
            if (authenticationStatus != AuthenticationStatus.AuthenticatedClient)
            {
                throw new UnauthorizedAccessException($"Client certificate verification failed. No stored cert. Default cert length: {DefaultCert?.ClientCert?.Length}, Client cert length: {clientCert?.Length}");
            }
            return null;
        }

        /// <summary>
        /// Starts over by dropping the whole store, including every client record, and disposing
        /// the current CA. It then issues a new CA, marks the store persistent and saves the CA's
        /// PFX bytes under ca_cert.
        /// </summary>
        public void CreateCaCert(int expiresDays = DefaultExpires)
        {
            Utils.Logger.LogDebug("Host | Creating CA Cert. Expiration: {expiresDays}", expiresDays);

            _dataCache.DropCache(HubCertStoreName);
            Reset();
            DefaultCert.CaCert = string.Empty;
            _caCert = X509Utils.CreateCACertificate(CaSubjectName, expiresDays);
            if (_caCert == null)
            {
                throw new Exception("Could not create ca cert");
            }

            var certData = _caCert.Export(X509ContentType.Pfx);
            DataCache.CacheManager.Instance.SetCachePersistent(HubCertStoreName, true);
            Utils.Logger.LogDebug("Host | CertUtils | Set persistent flag for {hubCertStoreName}.", HubCertStoreName);

            DataCache.CacheManager.Instance.SetCacheData(HubCertStoreName, CaCertDataName, certData);
            DefaultCert.CaCert = _caCert.ExportToPEM();
        }

        /// <summary>
        /// Clears memory only and leaves the cached records in place, so the next InitializeCaCert
        /// reloads the CA from ca_cert.
        /// </summary>
        public void Reset()
        {
            Utils.Logger.LogDebug("Host | CertUtils | {currentMethod}", Utils.GetCurrentMethod());

            if (_caCert != null)
            {
                _caCert.Dispose();
                _caCert = null;
            }

            DefaultCert.CaCert = string.Empty;
            DefaultCert.ClientCert = string.Empty;
            DefaultCert.ClientKey = string.Empty;
        }

        /// <summary>
        /// Deletes every store record whose location is not a key in clients, keeping ca_cert and
        /// default_cert. For example, clientCert_kiosk1 is kept only if clients has the key kiosk1.
        /// </summary>
        private void CleanupCerts(IDictionary<string, ClientSecurity> clients)
        {
            Utils.Logger.LogDebug("Host | CertUtils | {currentMethod}", Utils.GetCurrentMethod());
            var list = DataCache.CacheManager.Instance.GetCacheRecordNames(HubCertStoreName);
            if (list == null)
                return;
            foreach (var s in list)
            {
                if (s.Equals(CaCertDataName) || s.Equals(DefaultCertName))
                    continue;
                // Treats every remaining record as carrying the prefix and takes the text after it
                // as the location.
                var name = s.Substring(ClientCertNamePrefix.Length);
                var found = false;
                foreach (var entry in clients)
                {
                    if (entry.Key == name)
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                    continue;

                Utils.Logger.LogDebug("Host | CertUtils | {currentMethod} | Cert name: {certLocation} | Removing stored cert. Not present in clients setup.", Utils.GetCurrentMethod(), name);
                DataCache.CacheManager.Instance.DeleteCacheData(HubCertStoreName, s);
            }
        }

        public static HubCertificate CreateClientCert(X509Certificate2 caCert, string hostname = "localhost", bool includeCa = false, int expiresDays = DefaultExpires)
        {
            Utils.Logger.LogDebug("Host | CertUtils | {currentMethod}", Utils.GetCurrentMethod());
            hostname = hostname.Trim(new[] { '[', ']' });
            var additionalInfo = hostname == "localhost" ? new[] { "localhost", "::1", "127.0.0.1" } : null;
            if (caCert == null)
            {
                caCert = Instance._caCert;
            }

            var cert = X509Utils.IssueCertificate(CreateLeafSubjectName(hostname), caCert, CaSubjectName, additionalInfo, expiresDays);

            var ret = new HubCertificate
            {
                ClientCert = cert.ExportToPEM().Replace("\r\n", "\n") //unix \n works for both.
              ,
                ClientKey = cert.ExportToPEMKey()
            };
            if (includeCa)
            {
                ret.CaCert = caCert.ExportToPEM();
            }

            return ret;
        }

        /// <summary>
        /// Does nothing once a CA is loaded. Otherwise it loads the cached bytes or, when there are
        /// none, calls CreateCaCert, which drops the store first.
        /// </summary>
        private void InitializeCaCert()
        {
            Utils.Logger.LogDebug("Host | CertUtils | {currentMethod}", Utils.GetCurrentMethod());
            if (_caCert != null)
            {
                return;
            }

            var savedCaBytes = _dataCache.GetCacheData<byte[]>(HubCertStoreName, CaCertDataName);
            if (savedCaBytes.IsNullOrEmpty())
            {
                CreateCaCert();
            }
            else
            {
                _caCert = X509Utils.LoadCertificateFromBytes(savedCaBytes);
                DefaultCert.CaCert = _caCert.ExportToPEM();
            }
        }

        private static string CreateLeafSubjectName(string commonName)
        {
            return $"{CommonInfo}, CN={commonName}";
        }

        /// <summary>
        /// For example, "[fe80::1]" becomes "fe80::1" and an empty string becomes localhost.
        /// </summary>
        private static string FixHostname(string hostname)
        {
            if (hostname.IsNullOrEmpty())
                return "localhost";
            return hostname.Trim(new[] { '[', ']' });
        }
    }
}
