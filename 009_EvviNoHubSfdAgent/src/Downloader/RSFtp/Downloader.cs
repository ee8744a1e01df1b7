/*
 * Downloads the files listed in a content manifest into a per-manifest deployment cache folder,
 * pulling each one from relay-server sources over FTP, FTPS or SFTP. The public DownloadAsync
 * checks its inputs, gets a logger and an optional progress sink, parses the manifest id and asks
 * the cache which contents are still missing; if none are, it returns success without any
 * transfer. Otherwise the private DownloadAsync totals the declared sizes, confines each local
 * name to the cache folder, and tries the RS-typed sources of each content in order until one
 * protocol helper succeeds. Each helper streams into a ".tmp" file, checks the byte count against
 * the declared size and only then moves the file into place. ExStatus.Description is overwritten
 * by whichever step runs last, and AreAllContentsDownloaded is set at the end of each full pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Common.Security;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Schemas;
using EvviNo.Hub.SfdAgent.Utils;

namespace EvviNo.Hub.SfdAgent.Downloader.RSFtp
{
    using CM = ContentManifest;
    using DL = Deployment;

    /// <summary>
    /// Each public call returns a pair: an HRESULT-style status and the retry info the caller
    /// should use when scheduling another attempt.
    /// </summary>
    public class Downloader : IDownloader
    {
        /// <summary>
        /// Status values placed in the first element of the returned tuple; any failure uses the
        /// generic unspecified-failure code.
        /// </summary>
        private const uint HResultSuccess = 0;
        private const uint HResultFailUnspecified = 0x80004005;

        private readonly DL.Cache.ICacheUtility deploymentCacheUtility;
        private readonly IWebRequestFactory webRequestFactory;
        private readonly IFileStreamFactory fileStreamFactory;
        private readonly ISftpClientFactory sftpClientFactory;
        private readonly IFileSystem fileSystem;

        /// <summary>
        /// Tag prefixed to every ExStatus description so a reader can tell which downloader wrote
        /// it.
        /// </summary>
        private readonly string downloader = "RSFtp";
        /// <summary>
        /// Shared and mutable: every step overwrites Description, so after a call it holds the
        /// message of the last step that ran.
        /// </summary>
        public DL.ExExecStatus ExStatus { get; set; } = new DL.ExExecStatus();
        public Downloader(
            DL.Cache.ICacheUtility deploymentCacheUtility,
            IStateStore stateStore,
            ISfdFlags sfdFlags,
            IWebRequestFactory webRequestFactory,
            IFileStreamFactory fileStreamFactory,
            ISftpClientFactory sftpClientFactory,
            IFileSystem fileSystem)
        {
            this.deploymentCacheUtility = deploymentCacheUtility;
            this.webRequestFactory = webRequestFactory;
            this.fileStreamFactory = fileStreamFactory;
            this.sftpClientFactory = sftpClientFactory;
            this.fileSystem = fileSystem;

            // The flag shortens the retry policy from the defaults of three retries five minutes
            // apart to one retry after five seconds.
            if (sfdFlags != null && sfdFlags.HasFlag("ShortDownloadRetry"))
            {
                DefaultRetryCount = 1;
                DefaultRetryIntervalSeconds = 5;
            }
        }

        public bool IsActive => true; // Always active

        public int DefaultRetryIntervalSeconds { get; private set; } = 5 * 60;

        public int DefaultRetryCount { get; private set; } = 3;

        public bool AreAllContentsDownloaded { get; set; }

        public async Task<(uint, uint)> DownloadAsync(
            CM contentManifest,
            DL.IServiceProvider services,
            CancellationToken cancellationToken,
            ContentManifestContentTypes contentTypes = ContentManifestContentTypes.All)
        {
            // Pre: Check for errors
            ExStatus.ReasonCode = ExReasonCode.None;

            // Input errors return a retry value of 0, so no retry info is produced when the
            // manifest or service provider is missing.
            if (contentManifest == null || services == null)
            {
                Logger.TraceSource.Error($"{nameof(contentManifest)} or {nameof(services)} cannot be null.");
                ExStatus.Description = $"{downloader} identified null content manifest or services";
                return (HResultFailUnspecified, 0);
            }

            if (!services.GetService(out DL.IDeploymentLogger logger))
            {
                Logger.TraceSource.Error($"{nameof(services.GetService)}<ILogger> Failed!");
                ExStatus.Description = $"{downloader} failed to get deployment logger";
                return (HResultFailUnspecified, 0);
            }

            // Packs the current policy; the casts to ushort and byte fit both the defaults (300 s,
            // 3 retries) and the short-retry values (5 s, 1 retry).
            var retryInfo = DL.RetryStatus.GetRetryInfo((ushort)DefaultRetryIntervalSeconds, (byte)DefaultRetryCount);

            // Progress reporting is optional: a missing service only logs an error, and the
            // helpers call it through ?. so a null sink is skipped.
            if (!services.GetService(out IDownloadProgress progressCallback))
            {
                Logger.TraceSource.Error($"{nameof(services.GetService)}<IDownloadProgress> Failed!");
            }

            var cmGuid = Guid.Empty;

            // A missing or unparsable manifest id stops the call before the cache is touched,
            // because the id selects the cache folder.
            if (!GuidExtensions.FromString(contentManifest.Identity?.Id, out cmGuid))
            {
                logger.Log(0, "Unable to get CMID");
                ExStatus.Description = $"RelayServer failed to get CMID";
                return (HResultFailUnspecified, retryInfo);
            }

            // Do we have a current cache for the content type(s)?

            if (deploymentCacheUtility.GetDeltaCache(cmGuid, contentTypes, out var contents) &&
                (contents == null ||
                !contents.Any()))
            {
                // Reached only when the cache lookup succeeds and reports no missing contents for
                // the requested types, which counts as success.
                logger.Log(0,
                    $"Cache is consistent. Download not needed for types {contentTypes}.");

                ExStatus.Description = $"{downloader} cache consistent, download not needed for types {contentTypes}";

                return (HResultSuccess, retryInfo);
            }

            // Reached when the lookup failed or listed missing items; a failed lookup may leave
            // contents null, so the manifest's full list is the fallback.
            if (contents == null && contentManifest.Contents == null)
            {
                Logger.TraceSource.Error("ContentManifest has no contents!");
                ExStatus.Description = $"{downloader} contentManifest has no contents!";
                return (HResultFailUnspecified, retryInfo);
            }

            // Downloads the cache's missing subset when it has one, otherwise every content in the
            // manifest.
            contents ??= contentManifest.Contents;

            // Try to download

            var dlOk = await DownloadAsync(cmGuid, contents!, logger, progressCallback, cancellationToken).SuppressContextFlow();

            // True means the pass ran to the end, not that every file arrived;
            // AreAllContentsDownloaded carries that detail.
            if (dlOk)
            {
                logger.Log(0, $"Download completed successfully.");
                return (HResultSuccess, retryInfo);
            }

            logger.Log(0, $"Download failed");

            return (HResultFailUnspecified, retryInfo);
        }

        /// <summary>
        /// Extracts credentials from URI UserInfo (URL-decoded).
        /// </summary>
        private static (string username, string password) GetCredentialFromUri(Uri uri)
        {
            // Uri.UserInfo keeps its percent-escapes, so each part is unescaped separately after
            // splitting.
            string userInfo = uri.UserInfo;
            if (string.IsNullOrEmpty(userInfo))
            {
                return (string.Empty, string.Empty);
            }

            // Splits on the first colon only, so "user:pa:ss" yields user "user" and password
            // "pa:ss"; "user%40x" alone yields "user@x" with an empty password.
            int separatorIndex = userInfo.IndexOf(':');
            if (separatorIndex < 0)
            {
                return (Uri.UnescapeDataString(userInfo), string.Empty);
            }

            string rawUsername = userInfo.Substring(0, separatorIndex);
            string rawPassword = userInfo.Substring(separatorIndex + 1);

            string username = string.IsNullOrEmpty(rawUsername) ? string.Empty : Uri.UnescapeDataString(rawUsername);
            string password = string.IsNullOrEmpty(rawPassword) ? string.Empty : Uri.UnescapeDataString(rawPassword);

            return (username, password);
        }

        /// <summary>
        /// Resolves a name below a base folder and tells whether the result stays inside that folder.
        /// </summary>
        private static bool TryGetPathInFolder(string baseFolder, string name, out string fullPath)
        {
            // An empty base folder is treated as the current directory before normalising to an
            // absolute path.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            // Forcing exactly one trailing separator stops a sibling such as "C:\cache2\f" from
            // passing the prefix test against "C:\cache".
            root = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            fullPath = Path.GetFullPath(Path.Combine(root, name));
            // With root "C:\cache\", name "a\b.bin" resolves to "C:\cache\a\b.bin" and passes,
            // while "..\x.bin" resolves to "C:\x.bin" and fails.
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private async Task<bool> DownloadAsync(
            Guid cmId,
            IEnumerable<ContentManifestContent> contents,
            DL.IDeploymentLogger logger,
            IDownloadProgress progressCallback,
            CancellationToken cancellationToken)
        {
            try
            {
                // The cache root for this manifest id is the only folder files may be written to.
                if (!deploymentCacheUtility.GetCache(cmId, out var cacheRoot))
                {
                    Logger.TraceSource.Error($"GetCache {cmId} - Failed!");
                    ExStatus.Description = $"{downloader} failed to get cache for cmId {cmId}";
                    return false;
                }

                ulong bytesDownloaded = 0;
                ulong bytesTotal = 0;
                int downloadedCount = 0;

                // First pass only totals declared sizes for progress percentages; one unparsable
                // size aborts before any transfer starts.
                foreach (var content in contents)
                {
                    if (!ulong.TryParse(content.FileSize, out var fileSize))
                    {
                        ExStatus.Description = $"{downloader} failed to get file size";
                        return false;
                    }

                    bytesTotal += fileSize;
                }

                // Second pass enumerates contents again and does the transfers in manifest order.
                foreach (var content in contents)
                {
                    var fileName = content.LocalName;

                    if (!ulong.TryParse(content.FileSize, out var fileSize))
                    {
                        logger.Log(0, "ContentRecord::GetFileInfo failed.");
                        ExStatus.Description = $"{downloader} failed to get file information";
                        return false;
                    }

                    // A local name that would land outside the cache root fails the whole pass
                    // rather than skipping that content.
                    if (!TryGetPathInFolder(cacheRoot, fileName, out var localFilePath))
                    {
                        logger.Log(0, "Content local name resolves outside the cache folder.");
                        ExStatus.Description = $"{downloader} content local name is not inside the cache folder";
                        return false;
                    }

                    // Only sources whose Type matches the RS name, ignoring case, are tried; other
                    // source types are passed over.
                    string rsType = DownloadSourceTypes.RS.GetName();

                    // Try to download from RSFTP sources
                    foreach (var source in content.Source)
                    {
                        string sourceType = source.Type;
                        // The lowercased copy is used only for the scheme tests; the helpers
                        // receive the original Value.
                        string sourceUrl = source.Value.ToLower();

                        if (string.Equals(rsType, sourceType, StringComparison.OrdinalIgnoreCase))
                        {
                            // Determine whether or not to use transport layer security
                            bool ftpSchemeFlag = sourceUrl.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase);
                            bool ftpsSchemeFlag = sourceUrl.StartsWith("ftps://", StringComparison.OrdinalIgnoreCase);

                            // FTP and FTPS share one helper; the flag chooses TLS.
                            if (ftpSchemeFlag || ftpsSchemeFlag)
                            {
                                if (await DownloadFtpFileAsync(cmId, logger, fileSize, source.Value,
                                    localFilePath, bytesDownloaded, bytesTotal, ftpsSchemeFlag, progressCallback, cancellationToken).ConfigureAwait(false))
                                {
                                    // A success stops trying further sources for this content and
                                    // advances the running byte count by the declared size, which
                                    // the next file's progress starts from.
                                    ++downloadedCount;

                                    bytesDownloaded += fileSize;

                                    break;
                                }
                            }

                            // Also reached when an FTP or FTPS attempt failed, but an ftp URL
                            // never matches this test, so nothing is retried here.
                            if (sourceUrl.StartsWith("sftp://", StringComparison.OrdinalIgnoreCase))
                            {
                                if (await DownloadSftpFileAsync(cmId, logger, fileSize, source.Value,
                                    localFilePath, bytesDownloaded, bytesTotal, progressCallback, cancellationToken).ConfigureAwait(false))
                                {
                                    ++downloadedCount;

                                    bytesDownloaded += fileSize;

                                    break;
                                }
                            }
                        }
                    }
                }

                // A content with no matching or working source is not counted, so the flag is
                // false whenever any file was skipped.
                AreAllContentsDownloaded = contents.Count() == downloadedCount;

                ExStatus.Description = $"{downloader} download completed";

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from enumerating contents, ends the pass with false
                // and the exception message in ExStatus.
                Logger.TraceSource.Error(ex);
                ExStatus.Description = $"{downloader} downloader raised exception {ex.Message}";
                return false;
            }
        }

        private async Task<bool> DownloadFtpFileAsync(
            Guid cmId,
            DL.IDeploymentLogger logger,
            ulong fileSize,
            string ftpUrl,
            string localFilePath,
            ulong bytesDownloaded,
            ulong bytesTotal,
            bool enableSsl,
            IDownloadProgress progressCallback,
            CancellationToken cancellationToken)
        {
            // Kept empty until credentials are removed, so the catch log never includes a user
            // name or password.
            string urlWithoutCredential = string.Empty;
            // Downloads go to a side file, and the final name appears only after a size check
            // succeeds.
            string tmpFile = localFilePath + ".tmp";

            try
            {
                // Removes a leftover temp file from an earlier interrupted attempt before writing
                // a new one.
                if (fileSystem.FileExists(tmpFile))
                {
                    fileSystem.DeleteFile(tmpFile);
                }

                // The request is built from the plain ftp scheme and TLS is chosen with EnableSsl;
                // the ftps form is restored below only for display.
                var uri = new Uri(enableSsl ? ftpUrl.Replace("ftps://", "ftp://") : ftpUrl);

                var (username, password) = GetCredentialFromUri(uri);

                // Credentials travel through NetworkCredential rather than inside the request URI.
                var uriBuilder = new UriBuilder(uri) { UserName = string.Empty, Password = string.Empty };
                var urlWithoutCredentialRaw = uriBuilder.Uri.ToString();
                urlWithoutCredential = enableSsl ? urlWithoutCredentialRaw.Replace("ftp://", "ftps://") : urlWithoutCredentialRaw;

                IFtpWebRequest request = webRequestFactory.CreateFtpWebRequest(uriBuilder.Uri);

                request.Method = WebRequestMethods.Ftp.DownloadFile;
                request.Credentials = new NetworkCredential(username, password);
                request.EnableSsl = enableSsl;
                // Each download uses its own control connection, closed after the transfer.
                request.KeepAlive = false;

                using (var response = await request.GetResponseAsync().ConfigureAwait(false))
                using (var responseStream = response.GetResponseStream())
                using (var fileStream = fileStreamFactory.Create(tmpFile, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                {
                    var buffer = new byte[8192];
                    ulong totalRead = 0;
                    var lastProgressReport = (percentComplete: 0, timestamp: DateTime.MinValue);
                    int bytesRead;

                    // Cancelling the token can make ReadAsync throw, which is handled by the
                    // general catch like any other failure.
                    while ((bytesRead = await responseStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                    {
                        await fileStream.WriteAsync(buffer, 0, bytesRead);

                        // bytesDownloaded is this method's own copy; the caller adds the declared
                        // size itself after a success.
                        bytesDownloaded += (ulong)bytesRead;
                        totalRead += (ulong)bytesRead;

                        // For example, 50 bytes of earlier files plus 30 read now against a
                        // 200-byte total gives 40; a zero total always reports 0.
                        int percentageCompleted = bytesTotal > 0
                            ? (int)(((double)bytesDownloaded / bytesTotal) * 100)
                            : 0;

                        // The helper decides from the new percentage and the last report's
                        // percentage and time whether to notify, which limits callback frequency.
                        if (DL.DownloadProgressUtils.IsDownloadProgressReportNeeded(percentageCompleted, lastProgressReport))
                        {
                            progressCallback?.OnDownloadProgress(cmId, bytesDownloaded, bytesTotal,
                                (SourceType)DownloadSourceTypes.RS, urlWithoutCredential);

                            lastProgressReport = (percentageCompleted, DateTime.Now);
                        }
                    }

                    // Covers a cancellation that arrives without ReadAsync throwing; the partial
                    // temp file is removed in finally.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        logger.Log(0, "Download cancelled");
                        ExStatus.Description = $"{downloader} FTP download cancelled";
                        return false;
                    }

                    // A short or long transfer is rejected by comparing against the manifest's
                    // declared size.
                    if (totalRead != fileSize)
                    {
                        logger.Log(0, "Download size is not expected.");
                        ExStatus.Description = $"{downloader} FTP download size is not expected";
                        return false;
                    }
                }

                // The streams are disposed by this point, so the temp file is closed before it is
                // moved to the final name.
                fileSystem.MoveFile(tmpFile, localFilePath);
                Logger.TraceSource.Information($"Succeeded to download {UrlSanitizer.GetDomainName(urlWithoutCredential)}.");

                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Failed to download {UrlSanitizer.GetDomainName(urlWithoutCredential)}: {UrlSanitizer.FormatExceptionForLogging(ex)}");
                ExStatus.Description = $"{downloader} FTP download exception occurred";
                return false;
            }
            finally
            {
                // After a successful move the temp file no longer exists, so this only cleans up
                // after failures.
                if (fileSystem.FileExists(tmpFile))
                {
                    fileSystem.DeleteFile(tmpFile);
                }
            }
        }

        private async Task<bool> DownloadSftpFileAsync(
            Guid cmId,
            DL.IDeploymentLogger logger,
            ulong fileSize,
            string sftpUrl,
            string localFilePath,
            ulong bytesDownloaded,
            ulong bytesTotal,
            IDownloadProgress progressCallback,
            CancellationToken cancellationToken)
        {
            string urlWithoutCredential = string.Empty;
            string tmpFile = localFilePath + ".tmp";

            try
            {
                if (fileSystem.FileExists(tmpFile))
                {
                    fileSystem.DeleteFile(tmpFile);
                }

                var uri = new Uri(sftpUrl);

                var (username, password) = GetCredentialFromUri(uri);

                string remoteFilePath = uri.AbsolutePath;
                // Falls back to the standard SSH port 22 when the URI carries no usable port.
                int port = uri.Port > 0 ? uri.Port : 22;

                // Disposed when the method exits, after the client that uses it.
                using var authMethod = new PasswordAuthenticationMethod(username, password);

                var connectionInfo = new ConnectionInfo(uri.Host, port, username, authMethod);

                // Credentials are removed before the URL is used in logs or progress reports.
                var uriBuilder = new UriBuilder(uri) { UserName = string.Empty, Password = string.Empty };
                urlWithoutCredential = uriBuilder.Uri.ToString();

                using var sftp = sftpClientFactory.Create(connectionInfo);

                // Connection failures throw into the general catch, which reports an SFTP
                // exception.
                sftp.Connect();

                var totalRead = 0UL;
                var lastProgressReport = (percentComplete: 0, timestamp: DateTime.MinValue);

                using (var fs = fileStreamFactory.Create(tmpFile, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                {
                    // The callback receives the cumulative byte count for this file, not the size
                    // of each chunk.
                    await sftp.DownloadAsync(remoteFilePath, fs, (bytesRead) =>
                    {
                        // Only increases are acted on, so a repeated or lower count neither moves
                        // totalRead back nor triggers another report.
                        if (bytesRead > totalRead)
                        {
                            totalRead = bytesRead;

                            int percentageCompleted = bytesTotal > 0
                                ? (int)(((double)(bytesDownloaded + bytesRead) / bytesTotal) * 100)
                                : 0;

                            if (DL.DownloadProgressUtils.IsDownloadProgressReportNeeded(percentageCompleted, lastProgressReport))
                            {
                                progressCallback?.OnDownloadProgress(cmId, bytesDownloaded + bytesRead, bytesTotal,
                                    (SourceType)DownloadSourceTypes.RS, urlWithoutCredential);

                                lastProgressReport = (percentageCompleted, DateTime.Now);
                            }
                        }

                        // Throwing from the callback aborts the transfer; the dedicated catch
                        // below turns it into a cancelled result.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            throw new OperationCanceledException(cancellationToken);
                        }
                    }, cancellationToken).ConfigureAwait(false);
                }

                // Disconnect runs only on the success path; on exceptions the using declaration
                // still disposes the client.
                sftp.Disconnect();

                // totalRead holds the last count seen by the callback, so a transfer whose reports
                // fell short of the declared size is rejected here.
                if (totalRead != fileSize)
                {
                    logger.Log(0, $"Failed to download {UrlSanitizer.GetDomainName(urlWithoutCredential)}.");
                    ExStatus.Description = $"{downloader} SFTP download size is not expected";
                    return false;
                }
                fileSystem.MoveFile(tmpFile, localFilePath);
                Logger.TraceSource.Information($"Succeeded to download {UrlSanitizer.GetDomainName(urlWithoutCredential)}.");

                return true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation gets its own log entry and description, separate from other
                // failures.
                Logger.TraceSource.Error($"Download cancelled for {UrlSanitizer.GetDomainName(urlWithoutCredential)}.");
                ExStatus.Description = $"{downloader} SFTP download cancelled";
                return false;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Failed to download {UrlSanitizer.GetDomainName(urlWithoutCredential)}: {UrlSanitizer.FormatExceptionForLogging(ex)}");
                ExStatus.Description = $"{downloader} SFTP download exception occurred";
                return false;
            }
            finally
            {
                if (fileSystem.FileExists(tmpFile))
                {
                    fileSystem.DeleteFile(tmpFile);
                }
            }
        }
    }
}
