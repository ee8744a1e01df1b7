/*
 * Reads and writes the BITS proxy settings for a given system account by running bitsadmin's /util
 * /getieproxy and /util /setieproxy commands through the injected process wrapper, with hidden
 * windows and redirected streams. GetBitsAdminProxyAsync runs the query through cmd.exe, reads
 * standard output and error, and parses the labelled sections of the text into a BitsAdminProxy.
 * SetBitsAdmin builds the argument string for the chosen proxy usage, runs bitsadmin.exe directly
 * and blocks until both streams are read. A failed launch, any text on standard error or an
 * exception is logged and reported as null or false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.BitsAdminProxy;
using VELVEREN.Win32.Agent.Entity.BitsAdminProxy.Enum;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.Bitsadmin
{
    /// <summary>
    ///     Class for bitsadmin.
    /// </summary>
    public class BitsExecutor : IExecuteBitsAdmin
    {
        // Constant to get Bits Admin Proxy Usage index from bits admin string provided.
        private const int ProxyUsageIndexNumber = 12;

        #region instance members

        /// <summary>
        /// Both methods start their process on this same wrapper instance and then read its
        /// StandardOutput and StandardError.
        /// </summary>
        private readonly IAwProcess awProcess;

        /// <summary>
        /// Supplies the system directory that both executable paths are built from.
        /// </summary>
        private readonly IHelper helper;

        private readonly ILogger<BitsExecutor> logger;

        #region construction and finalization

        /// <summary>
        ///     Constructor
        /// </summary>
        public BitsExecutor(IAwProcess awProcess, IHelper helper)
          : this(awProcess, helper, Log.CreateLogger<BitsExecutor>()) { }

        /// <summary>
        ///     Constructor with logger.
        /// </summary>
        /// <param name="awProcess">Process operations.</param>
        /// <param name="helper">Secure directory and user details helper.</param>
        /// <param name="logger">The logger.</param>
        public BitsExecutor(IAwProcess awProcess, IHelper helper, ILogger<BitsExecutor> logger)
        {
            this.awProcess = awProcess;
            this.helper = helper;
            this.logger = logger;
        }

        #endregion

        #endregion
        /// <summary>
        ///     Method to get the bits admin proxy.
        /// </summary>
        /// <returns>Bits admin proxy object.</returns>
        [ExcludeFromCodeCoverage]
        public async Task<BitsAdminProxy> GetBitsAdminProxyAsync(SystemAccount systemAccount)
        {
            // Any exception from launching, reading or parsing reaches the catch below and yields
            // null. This is the same result as a failed launch or error output.
            try
            {
                // To read Bits Admin proxy configuration.
                var processStartInfo = new ProcessStartInfo()
                {
                    FileName = Path.Combine(helper.GetSystemDirectoryPath(), "cmd.exe"),
                    Arguments = $"/c bitsadmin /util /getieproxy {systemAccount}",
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };

                // A false return means the process did not launch, and the method gives up with
                // null.
                if (!awProcess.Start(processStartInfo))
                {
                    logger.LogError("Could not launch bits process.");
                    return null;
                }

                // Both reads are started before either is awaited, so a full error pipe cannot
                // stall the process while output is still being drained.
                var outputTask = awProcess.StandardOutput.ReadToEndAsync();
                var errorTask = awProcess.StandardError.ReadToEndAsync();

                string outputString = await outputTask.ConfigureAwait(false);
                string errorString = await errorTask.ConfigureAwait(false);

                // Any non-blank error text counts as failure, even when standard output also holds
                // a configuration.
                if (!string.IsNullOrWhiteSpace(errorString))
                {
                    logger.LogError("Error occurred while getting bits proxy : {errorString}", errorString);
                    return null;
                }

                logger.LogInformation("Configuration in bitsAdmin : {outputString}", outputString);

                // Parse the output and update proxy attributes.
                int proxyUsageIndex = outputString.IndexOf("Proxy usage:", StringComparison.Ordinal);

                // This default is returned when no "Proxy usage:" label is found: empty lists, an
                // empty discovery URL and AutoDetect false. Callers can tell it apart from the
                // null failure result.
                BitsAdminProxy bitsAdminProxy = new BitsAdminProxy()
                {
                    ProxyList = new List<string>(),
                    ProxyBypassList = new List<string>(),
                    AutoDiscoveryUrl = string.Empty,
                    AutoDetect = false
                };

                if (proxyUsageIndex < 0)
                {
                    return bitsAdminProxy;
                }

                // Skips 12 characters, the length of "Proxy usage:", then keeps only the rest of
                // that line, trimmed and split on spaces. For example, "Proxy usage: AUTODETECT"
                // gives the single token AUTODETECT.
                string[] usageString = outputString.Substring(proxyUsageIndex + ProxyUsageIndexNumber)
                                                 .Split('\n')[0].Trim().Split(' ');

                // The token must match the enum name exactly, so AUTODETECT has to appear as its
                // own space-separated word.
                if (usageString.Contains(nameof(ProxyUsage.AUTODETECT)))
                {
                    bitsAdminProxy.AutoDetect = true;
                }

                // The text between the list and bypass labels, as GetBetween returns it, is split
                // on commas. Only the whole string is trimmed, so "a:80, b:80" yields "a:80" and "
                // b:80".
                string proxyListString = outputString.GetBetween("Proxy list:", "Proxy bypass:");
                if (!string.IsNullOrWhiteSpace(proxyListString))
                {
                    bitsAdminProxy.ProxyList = proxyListString.Trim().Split(',').ToList();
                }

                // The bypass section is split on semicolons instead; when it is blank, the empty
                // list from the default stays.
                string proxyBypassString = outputString.GetBetween("Proxy bypass:", "Auto discovery script URL:");
                if (!string.IsNullOrWhiteSpace(proxyBypassString))
                {
                    bitsAdminProxy.ProxyBypassList = proxyBypassString.Trim().Split(';').ToList();
                }

                // The discovery URL runs from its label up to the next double space and is then
                // trimmed.
                bitsAdminProxy.AutoDiscoveryUrl = outputString.GetBetween("Auto discovery script URL:", "  ").Trim();

                return bitsAdminProxy;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while getting the bits output");
            }

            return null;
        }

        /// <summary>
        ///     Method to set the bits admin proxy.
        /// </summary>
        /// <returns>The success or failure.</returns>
        public bool SetBitsAdmin(ProxyUsage proxyUsage, SystemAccount systemAccount, string proxy, string bypass)
        {
            try
            {
                logger.LogInformation(
                "Setting up bits with : proxy usage - {proxyUsage}, proxy - {proxy}, bypass - {bypass}",
                proxyUsage.ToString(),
                proxy,
                bypass);

                // Stays empty for any ProxyUsage not matched below, which leaves just "/util
                // /setieproxy " as the arguments.
                string proxyArguments = string.Empty;
                switch (proxyUsage)
                {
                    // NOPROXY and AUTODETECT need only the account and the usage name, for example
                    // "<account> AUTODETECT".
                    case ProxyUsage.NOPROXY:
                    case ProxyUsage.AUTODETECT:
                        proxyArguments = systemAccount + " " + proxyUsage.ToString();
                        break;
                    // MANUAL strips double quotes from both values, passes the proxy bare and
                    // wraps the bypass in new quotes, so a list stays one argument: "<account>
                    // MANUAL host:8080 "a;b"". A null value becomes an empty string in the
                    // concatenation.
                    case ProxyUsage.MANUAL:
                        proxyArguments = systemAccount + " " + proxyUsage.ToString() + " " + RemoveQuotes(proxy) + " \"" + RemoveQuotes(bypass) + "\"";
                        break;
                    // AUTOSCRIPT passes the quote-stripped proxy value as the script location, and
                    // bypass is not used.
                    case ProxyUsage.AUTOSCRIPT:
                        proxyArguments = systemAccount + " " + proxyUsage.ToString() + " " + RemoveQuotes(proxy);
                        break;
                }

                // To set bits admin.
                var processStartInfo = new ProcessStartInfo()
                {
                    FileName = Path.Combine(helper.GetSystemDirectoryPath(), "bitsadmin.exe"),
                    Arguments = "/util /setieproxy " + proxyArguments,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };

                // Unlike the getter, bitsadmin.exe is started directly from the system directory
                // rather than through cmd.exe. A false return means it did not launch.
                if (!awProcess.Start(processStartInfo))
                {
                    logger.LogError("Could not launch bits process.");
                    return false;
                }

                string outputString = string.Empty;
                string errorString = string.Empty;

                // Both reads are started before blocking on either. GetAwaiter().GetResult() then
                // waits synchronously, so the caller is blocked until the process closes both
                // streams.
                var outputTask = awProcess.StandardOutput.ReadToEndAsync();
                var errorTask = awProcess.StandardError.ReadToEndAsync();
                outputString = outputTask.GetAwaiter().GetResult();
                errorString = errorTask.GetAwaiter().GetResult();

                // As in the getter, any error text means failure regardless of what was written to
                // output.
                if (!string.IsNullOrWhiteSpace(errorString))
                {
                    logger.LogError("Error occured while setting bits admin : {errorString}", errorString);
                    return false;
                }

                logger.LogDebug("bits set with : {outputString}", outputString);

                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occured during the setting of bitsadmin");
            }

            return false;
        }

        /// <summary>
        /// Removes every double quote, and null passes through as null.
        /// </summary>
        private static string RemoveQuotes(string value)
        {
            return value?.Replace("\"", string.Empty);
        }
    }
}
