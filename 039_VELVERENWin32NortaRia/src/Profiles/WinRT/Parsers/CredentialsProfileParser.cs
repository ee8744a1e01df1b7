/*
 * Turns a credential profile payload into a CredentialProfileEntity describing a certificate. The
 * parser helper first flattens the payload into key/value settings, which are then copied field by
 * field. The store location falls back to the current profile execution context, and the store
 * name is mapped onto the CertificateStore enum. Errors are logged and rethrown, so an unknown
 * store name reaches the caller as an ArgumentException.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Parsers
{
    public class CredentialsProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;
        private readonly ILogger<CredentialsProfileParser> logger;
        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialsProfileParser"/> class.
        /// </summary> 
        public CredentialsProfileParser(IParserHelper parserHelper, ILogger<CredentialsProfileParser> logger)
        {
            this.parserHelper = parserHelper;
            this.logger = logger;
        }
        /// <summary>
        /// Parse xml payload into  credentialsProfileEntity
        /// </summary>
        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            try
            {
                IDictionary<string, string> credentialsDictionary = this.parserHelper.GetProfileSettings(characteristic.Payload);
                // Errors from the helper or from the mapping below are logged again here before
                // being rethrown.
                return GetProfileEntityFromDictionary(credentialsDictionary);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to parse credential profile.");
                throw;
            }
        }

        /// <summary>
        /// Maps dictionary to credential profile entity
        /// </summary>
        public BaseProfileEntity GetProfileEntityFromDictionary(IDictionary<string, string> dictionary)
        {
            var credentialProfileEntity = new CredentialProfileEntity();
            try
            {
                // A missing key leaves the matching property null; none of these certificate
                // fields is required.
                dictionary.TryGetValue("CertificateType", out var certificateType);
                credentialProfileEntity.CertificateType = certificateType;

                dictionary.TryGetValue("CertificateName", out var certificateName);
                credentialProfileEntity.CertificateName = certificateName;

                dictionary.TryGetValue("CertificateData", out var certificateData);
                credentialProfileEntity.CertificateData = certificateData;

                dictionary.TryGetValue("CertificateThumbprint", out var certificateThumbprint);
                credentialProfileEntity.CertificateThumbprint = certificateThumbprint;

                dictionary.TryGetValue("CertificatePassword", out var certificatePassword);
                credentialProfileEntity.CertificatePassword = certificatePassword;

                dictionary.TryGetValue("StoreLocation", out var storeLocation);
                // A missing StoreLocation, a non-numeric one and an explicit "0" all yield 0, and
                // each falls back to the current profile execution context. For example, "abc"
                // gives the current context, while "2" is cast to CertificateLocation as is.
                int.TryParse(storeLocation, out var certificateLocation);
                if (certificateLocation == 0)
                {
                    certificateLocation = (int)ProfileHelper.CurrentProfileExecutionContext;
                }

                credentialProfileEntity.StoreLocation = (CertificateLocation)certificateLocation;

                // A missing or empty store leaves CertificateStore at its default value.
                if (dictionary.TryGetValue("CertificateStore", out var certificateStore) && !string.IsNullOrEmpty(certificateStore))
                {
                    credentialProfileEntity.CertificateStore = GetCertificateStore(certificateStore);
                }
            }
            catch (Exception ex)
            {
                // The exception is rethrown, so when this method is reached through ParseXml the
                // same error is logged twice.
                this.logger.LogError(ex, "Unable to fetch User credential profile.");
                throw;
            }
            return credentialProfileEntity;
        }

        /// <summary>
        /// Converts Dsm certificate store to corresponding enum.
        /// </summary>
        private static CertificateStore GetCertificateStore(string certificateStore)
        {
            // Matching ignores case through ToUpperInvariant; for example, "root" gives
            // TrustedRoot. Any other name throws.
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
                    throw new ArgumentException("Invalid Certificate store: " + certificateStore + ". Supported values are: MY, ROOT, CA, TRUSTEDPUBLISHER, TRUSTEDPEOPLE.");
            }
        }

    }
}
