/*
 * Downloads a file over HTTP into a folder and resumes when a partial local file already exists.
 * The targetFolder argument is first treated as the path of the existing partial file, whose
 * length becomes the byte offset of a Range request. It is then treated as the destination
 * directory, trimmed to its parent on a new provision. A separate probe request compares the local
 * length with the server's content length, to skip downloads that are already complete. The name
 * of the written file comes from the Content-Disposition header, and the bytes are appended or
 * written to a new file depending on the offset.
 */
namespace VELVEREN.Win32.Utilities.DownloadFileHelper
{
    using System;
    using System.IO;
    using System.Net;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using EvviNo.Hub.Logging;

    public class DownloadFileHelper : IDownloadFileHelper
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ILogger<DownloadFileHelper> logger;

        public DownloadFileHelper(IFileSystemWrapper fileSystemWrapper)
            : this(fileSystemWrapper, Log.CreateLogger<DownloadFileHelper>())
        {
        }

        public DownloadFileHelper(IFileSystemWrapper fileSystemWrapper, ILogger<DownloadFileHelper> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        public bool DownloadFileFromBlobUrl(string url, string targetFolder, bool newProvision)
        {
            logger.LogDebug("Downloading File from Blob Url. URL {url} TargetFolder {targetFolder}", url, targetFolder);
            // The main request is created before the offset is known; the Range header is added to
            // it later, only when resuming.
            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            long downloadOffset = 0;

            // Here targetFolder is checked as a file path, namely the partially downloaded file.
            if (fileSystemWrapper.IsFileExists(targetFolder))
            {
                downloadOffset = fileSystemWrapper.GetFileInfo(targetFolder).Length;
                // A zero-length file gives no usable offset, so it is deleted and the download
                // starts fresh from offset 0.
                if (downloadOffset <= 0)
                {
                    logger.LogDebug("Offset is invalid. Deleting the original File and restarting download. Value :{downloadOffset}", downloadOffset);
                    fileSystemWrapper.DeleteFile(targetFolder);
                }
            }

            if (downloadOffset > 0)
            {
                // A separate probe request reads the full content length. Example: a local file of
                // 500 bytes against a server length of 500 counts as complete and returns true,
                // while 200 of 500 resumes from byte 200.
                var response = ((HttpWebRequest)WebRequest.Create(url)).GetResponse();
                if (downloadOffset >= response.ContentLength)
                {
                    logger.LogDebug("File is completely downloaded. Skipping Download.");
                    response.Close();
                    return true;
                }

                logger.LogDebug("Resuming File Download.");
                // Requests bytes from the offset to the end of the resource.
                webRequest.AddRange(downloadOffset);
                response.Close();
            }

            using var webResponse = webRequest.GetResponse();
            logger.LogDebug("Total File Length : {ContentLength} Downloading From index :{downloadOffset}", webResponse.ContentLength, downloadOffset);
            if (webResponse.Headers != null)
            {
                logger.LogDebug("Download api response headers {Headers}", webResponse.Headers.ToString());

                // WebHeaderCollection.GetValues returns null when the header is absent, which is
                // treated as a failed download.
                if (webResponse.Headers.GetValues("Content-Disposition") == null)
                {
                    logger.LogError("No file description in header.");
                    return false;
                }

                // Takes the text after the first '=', removes quotes and trims it; for example,
                // attachment; filename="report.zip" yields report.zip. Path.GetFileName then drops
                // any directory part. A header with no '=' makes the index throw, and the
                // exception propagates to the caller.
                string fileName = Path.GetFileName(webResponse.Headers.GetValues("Content-Disposition")[0].Split('=')[1].Replace("\"", string.Empty).Trim());
                // Rejects blank names and the dot names that would refer to the folder itself or
                // to its parent.
                if (string.IsNullOrWhiteSpace(fileName) || fileName == "." || fileName == "..")
                {
                    logger.LogError("Invalid file name in header.");
                    return false;
                }

                // For a new provision the path is cut at its last backslash, so C:\a\b\file.bin
                // becomes C:\a\b. A path with no backslash gives -1, and Substring throws.
                if (newProvision)
                {
                    int position = targetFolder.LastIndexOf(@"\", StringComparison.Ordinal);
                    targetFolder = targetFolder.Substring(0, position);
                }

                // Creates the destination directory on demand so that the FileStream below can
                // open its file.
                if (!fileSystemWrapper.IsDirectoryExists(targetFolder))
                {
                    logger.LogDebug("Target Directory doesn't exists :{targetFolder} ", targetFolder);
                    fileSystemWrapper.CreateDirectory(targetFolder);
                }

                // The append branch writes after the existing bytes, matching the range requested
                // from downloadOffset onward.
                if (downloadOffset > 0)
                {
                    logger.LogDebug("Resuming download by appending data to the existing file.");
                    using Stream fileStream = new FileStream(targetFolder + "/" + fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                    using Stream stream = webResponse.GetResponseStream();

                    if (stream == null)
                    {
                        logger.LogDebug("Received empty response when download offset greater than 0");
                    }
                    else
                    {
                        // Copies the whole response body, which for a resumed request holds only
                        // the missing bytes.
                        stream.CopyTo(fileStream);
                    }

                    stream?.Close();
                    fileStream.Close();
                }
                else
                {
                    // FileMode.Create truncates any existing file with the same name in the
                    // destination directory.
                    logger.LogDebug("Creating New File and starting download.");
                    using Stream fileStream = new FileStream(targetFolder + "/" + fileName, FileMode.Create, FileAccess.Write);
                    using Stream stream = webResponse.GetResponseStream();

                    if (stream == null)
                    {
                        logger.LogError("Received empty response when download offset is 0");
                    }
                    else
                    {
                        stream.CopyTo(fileStream);
                    }

                    stream?.Close();
                    fileStream.Close();
                }
            }

            // Reached both after writing a file and when the response has no headers.
            webResponse.Close();
            return true;
        }
    }
}
