/*
 * Saves content manifest XML to a file protected by Windows DPAPI in the current user's scope, and
 * reads it back again. Both directions log and turn any exception into a false return. It also
 * tests whether a URL uses an FTP-family scheme.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.Configuration;
using System.IO;
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    [ExcludeFromCodeCoverage]

    public class ContentManifestUtils : IContentManifestUtils
    {
        public static bool IsFtpUrl(string url)
        {
            if (url.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("ftps://", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("sftp://", StringComparison.OrdinalIgnoreCase))
                return true;
            return false;
        }

        public bool EncryptCMData(string xml, string cmFile)
        {
            Logger.TraceSource.Information("Trying to encrypt CM to " + cmFile);

            try
            {
                var data = Encoding.UTF8.GetBytes(xml);

                // Protection uses no extra entropy and the CurrentUser scope, so DecryptCMFile can
                // read the file back only under the same user account.
                var encrypted = ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser);

                File.WriteAllBytes(cmFile, encrypted);

                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error("EncryptCMData failed, " + ex.Message);
            }

            return false;
        }

        public bool DecryptCMFile(string cmFile, out string xml)
        {
            Logger.TraceSource.Information("Trying to decrypt CM from " + cmFile);

            try
            {
                var encrypted = File.ReadAllBytes(cmFile);
                
                var data = ProtectedData.Unprotect(encrypted, null, DataProtectionScope.CurrentUser);
                
                xml = Encoding.UTF8.GetString(data);

                return true;
            }
            catch (Exception ex)
            {
                // Set on failure so the out parameter is never left unassigned; callers must check
                // the return value.
                xml = string.Empty;
                Logger.TraceSource.Error("DecryptCMFile failed, " + ex.Message);
            }

            return false;
        }
    }
}
