/*
 * Carries out a download-file provisioning command. It expands and checks the target path through
 * the injected path handler, then fetches the file either from a direct URL or from a list of
 * relay servers, resuming a partial local file where it can. ProcessCommandAsync validates the
 * entity and the target drive, rewrites Target to the resolved path and calls DownloadFile.
 * DownloadFile dispatches on a "relayserver:" source prefix. The relay route tries each FTP, FTPS
 * or HTTPS source in order and can fall back to the URL route through an internet CDN entry.
 * Failures come back as a description on ProcessResponse, and timeouts and name-resolution
 * failures are also flagged as network issues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    /// <summary>
    ///   Handler to download a file from specified URL
    /// </summary>
    public class DownloadFileHandler : IProvisionHandler
    {
        /// <summary>
        /// Expands variables in the target path and reports drive and encryption state through
        /// properties. ProcessCommandAsync reads those properties right after calling
        /// GetEncryptedDetails, so that call has to come first.
        /// </summary>
        private readonly IFilePathHandler filePathHandler;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ILogger<DownloadFileHandler> logger;
        /// <summary>
        /// Maps each relay protocol to its URL scheme prefix; ftps uses the ftp scheme with SSL
        /// enabled on the request. The unknown protocol has no entry,
        /// which is why unknown sources are skipped before the lookup.
        /// </summary>
        private readonly Dictionary<Agent.Entity.ProvisionJob.RelayServerDownloadProtocol, string> relayServerMapping = new Dictionary<Agent.Entity.ProvisionJob.RelayServerDownloadProtocol, string>()
        {
            { Agent.Entity.ProvisionJob.RelayServerDownloadProtocol.ftp, "ftp://" },
            { Agent.Entity.ProvisionJob.RelayServerDownloadProtocol.ftps, "ftp://" },
            { Agent.Entity.ProvisionJob.RelayServerDownloadProtocol.https, "https://" },
        };

        public DownloadFileHandler(IFilePathHandler filePathHandler, IFileSystemWrapper fileSystemWrapper, ILogger<DownloadFileHandler> logger)
        {
            this.filePathHandler = filePathHandler;
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        /// <summary>
        ///   Resource manager for localized strings
        /// </summary>
        public static GlobalizationResource RM { get; } = new GlobalizationResource();

        /// <summary>
        ///   Method to process downloadFile command
        /// </summary>
        /// <param name="baseProvisionEntity">DownloadFile Object</param>
        /// <returns>Process response</returns>
        public Task<ProcessResponse> ProcessCommandAsync(BaseProvisionEntity baseProvisionEntity)
        {
            // Every early return below fills only Description, so Success keeps its default value
            // on those paths.
            var response = new ProcessResponse();

            // This is a direct cast made before the try block, so an entity of another type throws
            // here and escapes this method instead of becoming a response. A null entity passes
            // through the cast and is reported just below.
            DownloadFileEntity downloadFileEntity = (DownloadFileEntity)baseProvisionEntity;

            try
            {
                if (downloadFileEntity == null)
                {
                    response.Description = "baseProvisionEntity is null";
                    return Task.FromResult(response);
                }

                // A null or empty Source ends the command with a localized message before any path
                // or network work is done.
                if (string.IsNullOrEmpty(downloadFileEntity.Source))
                {
                    response.Description = RM.GetString("DownloadFileCommand") + " : " + RM.GetString("DownloadUrlEmpty");
                    return Task.FromResult(response);
                }

                var target = downloadFileEntity.Target;
                // Despite its name, source holds the expanded target path, with %VAR% tokens
                // replaced. GetEncryptedDetails then sets IsPathEncrypt, HasEncryptRegistry,
                // DriveExist and ModifiedPath from it, and the checks below read those values. If
                // ReturnEnvironment returns null, GetEncryptedDetails catches and logs the
                // resulting exception, so this call sets none of the properties.
                string source = filePathHandler.ReturnEnvironment(target);
                filePathHandler.GetEncryptedDetails(source);

                // An encrypted target has three outcomes. With no registry entry the result is
                // EncryptedDriveNotInstalled, with an entry whose drive is absent it is
                // EncryptedDriveNotFound, and with a present drive the command continues. A plain
                // target only needs its drive to exist.
                if (filePathHandler.IsPathEncrypt)
                {
                    if (filePathHandler.HasEncryptRegistry)
                    {
                        if (!filePathHandler.DriveExist)
                        {
                            response.Description = RM.GetString("DownloadFileCommand") + " : " + RM.GetString("EncryptedDriveNotFound");
                            return Task.FromResult(response);
                        }
                    }
                    else
                    {
                        response.Description = RM.GetString("DownloadFileCommand") + " : " + RM.GetString("EncryptedDriveNotInstalled");
                        return Task.FromResult(response);
                    }
                }
                else
                {
                    if (!filePathHandler.DriveExist)
                    {
                        response.Description = RM.GetString("DownloadFileCommand") + " : " + RM.GetString("TargetDriveNotExist");
                        return Task.FromResult(response);
                    }
                }

                // Target is replaced by the resolved path; for example, "%Encrypt%\pkg\a.zip" with
                // encrypted drive E becomes "E:\pkg\a.zip". Both download routes use Target as set
                // here.
                downloadFileEntity.Target = filePathHandler.ModifiedPath;

                // A failed download normally comes back as false plus errorMessage. Network errors
                // instead reach the catch blocks below as exceptions, including the
                // TimeoutException that the relay route raises.
                var success = DownloadFile(downloadFileEntity, out string errorMessage);
                logger.LogDebug($"{nameof(ProcessCommandAsync)} -- success={success}, errorMessage={errorMessage}");

                response.Success = success;
                if (!response.Success)
                {
                    response.Description = errorMessage;
                }
            }
            catch (WebException ex)
            {
                // Only timeouts and failed name resolution count as network issues; any other web
                // error just carries its message in Description.
                if (ex.Status == WebExceptionStatus.Timeout ||
                    ex.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    response.DownloadFailedNetworkIssue = true;
                }

                logger.LogError(ex, "Error connecting to server, File download failed.");
                response.Description = RM.GetString("DownloadFileCommand") + " : " + ex.Message;
            }
            catch (Exception ex)
            {
                // The relay route turns timeout and name-resolution WebExceptions into
                // TimeoutException, so this branch flags the same conditions for relay downloads.
                if (ex is TimeoutException)
                {
                    response.DownloadFailedNetworkIssue = true;
                }

                logger.LogError(ex, "Error occurred while downloading the file.");
                response.Description = RM.GetString("DownloadFileCommand") + " : " + ex.Message;
            }

            return Task.FromResult(response);
        }

        /// <summary>
        ///   Method to download file
        /// </summary>
        /// <param name="downloadFileEntity">DownloadFileEntity</param>
        /// <param name="errorMessage">string</param>
        /// <returns>bool</returns>
        private bool DownloadFile(DownloadFileEntity downloadFileEntity, out string errorMessage)
        {
            // The case-sensitive "relayserver:" prefix marks a relative path that
            // DownloadFileFromRelayServer completes with each relay server's address. Any other
            // source is requested as a direct URL.
            if (downloadFileEntity.Source.StartsWith("relayserver:"))
            {
                logger.LogDebug($"Starting download from relay server.");
                return DownloadFileFromRelayServer(downloadFileEntity, out errorMessage);
            }
            else
            {
                logger.LogDebug($"Starting download from server");
                return DownloadFileFromBlobUrl(downloadFileEntity, out errorMessage);
            }
        }

        /// <summary>
        ///   Method to download file from Azure Blob URL
        /// </summary>
        /// <param name="downloadFileEntity">DownloadFileEntity</param>
        /// <param name="errorMessage">string</param>
        /// <returns>bool</returns>
        private bool DownloadFileFromBlobUrl(DownloadFileEntity downloadFileEntity, out string errorMessage)
        {
            logger.LogDebug($"Downloading File from Blob URL. URL {downloadFileEntity.Source} TargetFolder {downloadFileEntity.Target}");

            // This is the request that actually downloads the file. When resuming, a Range header
            // is added to it further down, before GetResponse is called.
            var httpWebRequest = WebRequest.Create(downloadFileEntity.Source) as HttpWebRequest;
            long downloadOffset = 0;

            // Resume rules: an existing, unmodified file's length becomes the offset, and a
            // zero-length file is deleted so the download starts over. A file flagged
            // IsFileUpdated is deleted so it is fully replaced. For example, a 400-byte local file
            // against a 1000-byte remote file resumes at byte 400 and appends 600 bytes.
            if (fileSystemWrapper.IsFileExists(downloadFileEntity.Target))
            {
                if (!downloadFileEntity.IsFileUpdated)
                {
                    downloadOffset = fileSystemWrapper.GetFileInfo(downloadFileEntity.Target).Length;
                    //The file might have been corrupted during write. Starting afresh
                    if (downloadOffset <= 0)
                    {
                        logger.LogDebug($"Offset is invalid. Deleting the original File and restarting download. Value :{downloadOffset}");
                        fileSystemWrapper.DeleteFile(downloadFileEntity.Target);
                    }
                }
                else
                {
                    fileSystemWrapper.DeleteFile(downloadFileEntity.Target);
                    logger.LogDebug($"Locally modified file deleted successfully");
                }
            }

            if (downloadOffset > 0)
            {
                // This separate request exists only to learn the full ContentLength. Its body is
                // never read, and it is closed on both paths below.
                var response = (WebRequest.Create(downloadFileEntity.Source) as HttpWebRequest)!.GetResponse();

                // An offset at or beyond the remote length means the local copy is already
                // complete, so nothing is fetched and the call reports success.
                if (downloadOffset >= response.ContentLength)
                {
                    logger.LogDebug("File is completely downloaded. Skipping Download.");
                    errorMessage = string.Empty;
                    response.Close();
                    return true;
                }

                logger.LogDebug($"Resuming File Download.");
                // AddRange(offset) asks for the bytes from offset to the end, which the append
                // branch below writes after the existing data.
                httpWebRequest.AddRange(downloadOffset);
                response.Close();
            }

            using (WebResponse webResponse = httpWebRequest.GetResponse())
            {
                logger.LogDebug($"Total File Length : {webResponse.ContentLength} Downloading From index :{downloadOffset}");
                if (webResponse.Headers != null)
                {
                    // This index is used only when NewProvision trims Target to its folder. With
                    // no backslash in Target it is -1, Substring throws, and ProcessCommandAsync
                    // reports the message.
                    var fileNamePathIndex = downloadFileEntity.Target.LastIndexOf("\\", StringComparison.Ordinal);
                    var fileName = Path.GetFileName(downloadFileEntity.Target);
                    if (string.IsNullOrEmpty(fileName))
                    {
                        errorMessage = "The filename is empty";
                        return false;
                    }

                    // For a new provision, Target is cut to its parent folder and the file name is
                    // added back when the stream is opened. For example, "C:\pkg\a.zip" gives the
                    // folder "C:\pkg" and the file "C:\pkg/a.zip". This also changes Target on the
                    // caller's entity.
                    if (downloadFileEntity.NewProvision)
                    {
                        downloadFileEntity.Target = downloadFileEntity.Target.Substring(0, fileNamePathIndex);
                    }

                    // The folder is created first because FileStream does not create missing
                    // directories.
                    if (!fileSystemWrapper.IsDirectoryExists(downloadFileEntity.Target))
                    {
                        logger.LogDebug($"Target Directory doesn't exists :{downloadFileEntity.Target} ");
                        fileSystemWrapper.CreateDirectory(downloadFileEntity.Target);
                    }

                    if (downloadOffset > 0)
                    {
                        logger.LogDebug("Resuming download by appending data to the existing file.");
                        // Append mode together with the Range request continues the partial file.
                        // FileShare.ReadWrite lets other handles keep the file open during the
                        // write.
                        using (Stream fs = new FileStream(downloadFileEntity.Target + "/" + fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                        using (Stream httpStream = webResponse.GetResponseStream())
                        {
                            // A null response stream leaves the file as it is, and the method
                            // still goes on to return true.
                            if (httpStream == null)
                            {
                                logger.LogDebug("Server Response : Null.");
                            }
                            else
                            {
                                httpStream.CopyTo(fs);
                            }

                            httpStream?.Close();
                            fs.Close();
                        }
                    }
                    else
                    {
                        logger.LogDebug("Creating New File and starting download.");
                        // FileMode.Create truncates any file already at this path, so a fresh
                        // download never mixes with old bytes.
                        using (Stream fs = new FileStream(downloadFileEntity.Target + "/" + fileName, FileMode.Create, FileAccess.Write))
                        using (Stream httpStream = webResponse.GetResponseStream())
                        {
                            if (httpStream == null)
                            {
                                logger.LogError("Server Response : Null.");
                            }
                            else
                            {
                                httpStream.CopyTo(fs);
                            }

                            httpStream?.Close();
                            fs.Close();
                        }
                    }
                }

                webResponse.Close();
            }

            // Reaching this point counts as success even when the response had no headers and
            // nothing was written.
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        ///   Method to download file from Relay Server
        /// </summary>
        /// <param name="downloadFileEntity">DownloadFileEntity</param>
        /// <param name="errorMessage">string</param>
        /// <returns>bool</returns>
        private bool DownloadFileFromRelayServer(DownloadFileEntity downloadFileEntity, out string errorMessage)
        {
            logger.LogDebug($"Downloading File from Relay Server.");

            // errorMessage starts empty and is overwritten by each failing source, so after the
            // loop it holds the most recent failure.
            errorMessage = string.Empty;
            // Holds the internet CDN entry for the fallback after the loop; if there are several,
            // the last one wins.
            Agent.Entity.ProvisionJob.FileDownloadSource httpsFDS = null;
            foreach (var fileDownloadSource in downloadFileEntity.FileDownloadSources)
            {
                try
                {
                    // CDN entries are never downloaded from inside the loop; they are only
                    // remembered for the fallback.
                    if (fileDownloadSource.FileDownloadType ==
                        Agent.Entity.ProvisionJob.FileDownloadType.internetcdn)
                    {
                        httpsFDS = fileDownloadSource;
                        continue;
                    }

                    // The unknown protocol has no prefix in relayServerMapping, so such sources
                    // are logged and skipped.
                    if (fileDownloadSource.DownloadProtocol == Agent.Entity.ProvisionJob.RelayServerDownloadProtocol.unknown)
                    {
                        logger.LogError("Unknown Relay Server Protocol. {ServerName}", fileDownloadSource.ServerName);
                        continue;
                    }

                    relayServerMapping.TryGetValue(fileDownloadSource.DownloadProtocol, out var downloadProtocolstr);
                    var downloadSource = downloadProtocolstr + fileDownloadSource.ServerName + ":" +  fileDownloadSource.PortNumber;

                    if (!string.IsNullOrEmpty(fileDownloadSource.Folder) && fileDownloadSource.Folder != "/")
                    {
                        downloadSource = downloadSource + "//" + fileDownloadSource.Folder;
                    }

                    downloadSource = downloadFileEntity.Source.Replace("relayserver:", downloadSource);
                    // Unlike the URL route, relay downloads use Target as the full file path and
                    // do not create missing folders.
                    var downloadDestinationPath = downloadFileEntity.Target;

                    // https downloads
                    if (fileDownloadSource.DownloadProtocol == Agent.Entity.ProvisionJob.RelayServerDownloadProtocol.https)
                    {
                        logger.LogDebug($"Downloading File from HTTPS Relay Server.");
                        // The content-length probe below is sent with the same credentials and
                        // method as this request.
                        var downloadHttpsWebRequest = (HttpWebRequest)WebRequest.Create(downloadSource);

                        downloadHttpsWebRequest.Credentials = new NetworkCredential(fileDownloadSource.UserName, fileDownloadSource.Password);
                        downloadHttpsWebRequest.Method = WebRequestMethods.Http.Get;

                        long downloadHttpsOffset = 0L;
                        // Same resume rules as the URL route, except that an empty existing file
                        // is not deleted; its zero length simply means a fresh download.
                        if (fileSystemWrapper.IsFileExists(downloadDestinationPath))
                        {
                            if (!downloadFileEntity.IsFileUpdated)
                            {
                                downloadHttpsOffset = fileSystemWrapper.GetFileInfo(downloadDestinationPath).Length;
                            }
                            else
                            {
                                fileSystemWrapper.DeleteFile(downloadDestinationPath);
                            }
                        }

                        if (downloadHttpsOffset > 0)
                        {
                            HttpWebRequest downloadHttpsWebRequestForContentLength = (HttpWebRequest)WebRequest.Create(downloadSource);
                            downloadHttpsWebRequestForContentLength.Credentials = new NetworkCredential(fileDownloadSource.UserName, fileDownloadSource.Password);
                            downloadHttpsWebRequestForContentLength.Method = WebRequestMethods.Http.Get;

                            // The probe response is disposed without its body being read. An
                            // offset at or beyond its ContentLength means the local file is
                            // already complete.
                            using (var tempHttpsResponse = downloadHttpsWebRequestForContentLength.GetResponse())
                            {
                                if (downloadHttpsOffset >= tempHttpsResponse.ContentLength)
                                {
                                    errorMessage = string.Empty;
                                    return true;
                                }

                                downloadHttpsWebRequest.AddRange(downloadHttpsOffset);
                            }
                        }

                        // The finally block disposes the response on every return and on
                        // exceptions, which the outer catch then handles.
                        var response = (HttpWebResponse)downloadHttpsWebRequest.GetResponse();

                        try
                        {
                            // A zero-length response counts as success without touching the local
                            // file.
                            if (response.ContentLength == 0)
                            {
                                errorMessage = string.Empty;
                                return true;
                            }

                            if (downloadHttpsOffset > 0)
                            {
                                using (var httpStream = response.GetResponseStream())
                                using (Stream fs = new FileStream(downloadDestinationPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                                {
                                    // Copies in 4096-byte blocks until Read returns 0. The last
                                    // Write is then given a length of zero and writes nothing.
                                    var buffer = new byte[4096];
                                    var isMoreDataToRead = true;

                                    do
                                    {
                                        var readLength = httpStream.Read(buffer, 0, buffer.Length);
                                        fs.Write(buffer, 0, readLength);
                                        isMoreDataToRead = readLength > 0;
                                    }
                                    while (isMoreDataToRead);

                                    // The first source that completes a download ends the method;
                                    // the remaining sources and the fallback are not tried.
                                    return true;
                                }
                            }
                            else
                            {
                                // File.OpenWrite does not truncate. Here the file is absent, was
                                // just deleted, or is empty, so no old bytes remain after the
                                // copy.
                                using (var httpStream = response.GetResponseStream())
                                using (Stream fs = File.OpenWrite(downloadDestinationPath))
                                {
                                    var buffer = new byte[4096];
                                    bool isMoreDataToRead = true;

                                    do
                                    {
                                        var readLength = httpStream.Read(buffer, 0, buffer.Length);
                                        fs.Write(buffer, 0, readLength);
                                        isMoreDataToRead = readLength > 0;
                                    }
                                    while (isMoreDataToRead);

                                    return true;
                                }
                            }
                        }
                        finally
                        {
                            response?.Dispose();
                        }
                    }

                    // Only ftp and ftps sources reach this point, because the https branch always
                    // returns or throws.
                    logger.LogDebug($"Downloading File from FTP Relay Server.");

                    // ftp downloads
                    var downloadFtpWebRequest = (FtpWebRequest)WebRequest.Create(downloadSource);
                    downloadFtpWebRequest.Credentials = new NetworkCredential(fileDownloadSource.UserName, fileDownloadSource.Password);
                    downloadFtpWebRequest.Method = WebRequestMethods.Ftp.DownloadFile;
                    downloadFtpWebRequest.EnableSsl = fileDownloadSource.DownloadProtocol == Agent.Entity.ProvisionJob.RelayServerDownloadProtocol.ftps;

                    long downloadFtpOffset = 0L;
                    // get the offset if file exists with name
                    if (fileSystemWrapper.IsFileExists(downloadDestinationPath))
                    {
                        if (!downloadFileEntity.IsFileUpdated)
                        {
                            downloadFtpOffset = fileSystemWrapper.GetFileInfo(downloadDestinationPath).Length;
                        }
                        else
                        {
                            fileSystemWrapper.DeleteFile(downloadDestinationPath);
                        }
                    }

                    if (downloadFtpOffset > 0)
                    {
                        FtpWebRequest downloadFtpWebRequestTempContentLength = (FtpWebRequest)WebRequest.Create(downloadSource);
                        downloadFtpWebRequestTempContentLength.Credentials = new NetworkCredential(fileDownloadSource.UserName, fileDownloadSource.Password);
                        downloadFtpWebRequestTempContentLength.Method = WebRequestMethods.Ftp.DownloadFile;
                        downloadFtpWebRequestTempContentLength.EnableSsl = fileDownloadSource.DownloadProtocol == Agent.Entity.ProvisionJob.RelayServerDownloadProtocol.ftps;

                        using (var tempFtpResponse = downloadFtpWebRequestTempContentLength.GetResponse())
                        {
                            // An FTP response may report ContentLength as -1 when the size is
                            // unknown. The >= 0 guard makes that case resume with ContentOffset
                            // instead of treating the file as complete.
                            if (tempFtpResponse.ContentLength >= 0 && downloadFtpOffset >= tempFtpResponse.ContentLength)
                            {
                                errorMessage = string.Empty;
                                return true;
                            }

                            // ContentOffset makes the server send data from that byte onward, the
                            // FTP counterpart of AddRange.
                            downloadFtpWebRequest.ContentOffset = downloadFtpOffset;
                        }
                    }

                    var ftpResponse = (FtpWebResponse)downloadFtpWebRequest.GetResponse();

                    try
                    {
                        // As with HTTPS, an empty response ends the method with success and leaves
                        // the local file as it is.
                        if (ftpResponse.ContentLength == 0)
                        {
                            errorMessage = string.Empty;
                            return true;
                        }

                        if (downloadFtpOffset > 0)
                        {
                            // File available try to resume download with offset.
                            using (var ftpStream = ftpResponse.GetResponseStream())
                            using (Stream fs = new FileStream(downloadDestinationPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                            {
                                var buffer = new byte[4096];
                                var isMoreDataToRead = true;

                                do
                                {
                                    var readLength = ftpStream.Read(buffer, 0, buffer.Length);
                                    fs.Write(buffer, 0, readLength);
                                    isMoreDataToRead = readLength > 0;
                                }
                                while (isMoreDataToRead);

                                return true;
                            }
                        }
                        else
                        {
                            // File not available start creating file and write data downloaded.
                            using (var ftpStream = ftpResponse.GetResponseStream())
                            using (Stream fs = File.OpenWrite(downloadDestinationPath))
                            {
                                var buffer = new byte[4096];
                                var isMoreDataToRead = true;

                                do
                                {
                                    var readLength = ftpStream.Read(buffer, 0, buffer.Length);
                                    fs.Write(buffer, 0, readLength);
                                    isMoreDataToRead = readLength > 0;
                                }
                                while (isMoreDataToRead);

                                return true;
                            }
                        }
                    }
                    finally
                    {
                        ftpResponse?.Dispose();
                    }
                }
                catch (WebException webException)
                {
                    // Timeouts and name-resolution failures stop the whole loop. The
                    // TimeoutException thrown here is not caught by the sibling catch below, so no
                    // further source and no fallback is tried, and ProcessCommandAsync flags a
                    // network issue.
                    if (webException.Status == WebExceptionStatus.Timeout ||
                        webException.Status == WebExceptionStatus.NameResolutionFailure)
                    {
                        throw new TimeoutException(webException.Message);
                    }

                    errorMessage = RM.GetString("DownloadFileCommand") + " : " + webException.Message;
                    logger.LogError(webException, "Failed to download. ServerName : {ServerName}", fileDownloadSource.ServerName);
                    continue;
                }
                catch (Exception ex)
                {
                    // Any other failure, such as a bad URI or a file I/O error, records its
                    // message and moves on to the next source.
                    errorMessage = RM.GetString("DownloadFileCommand") + " : " + ex.Message;
                    logger.LogError(ex, "Failed to download. ServerName : {ServerName}", fileDownloadSource.ServerName);
                    continue;
                }
            }

            // The fallback runs only when no relay source succeeded, a CDN entry was seen and
            // HttpsId is set. {httpsID} in HttpsUrl is replaced with HttpsId; for example,
            // ".../{httpsID}/a.zip" with HttpsId 42 gives ".../42/a.zip". Source is overwritten
            // before the URL download.
            if (httpsFDS != null && !string.IsNullOrEmpty(downloadFileEntity.HttpsId))
            {
                logger.LogDebug("Blob information found, Trying to download from Blob URL");
                var modifiedURL = httpsFDS.HttpsUrl.Replace("{httpsID}", downloadFileEntity.HttpsId);
                downloadFileEntity.Source = modifiedURL;
                return DownloadFileFromBlobUrl(downloadFileEntity, out errorMessage);
            }

            // Every source failed and no fallback applied, so errorMessage holds the last recorded failure, if any.
            return false;
        }
    }
}
