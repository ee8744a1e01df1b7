/*
 * Uploads a zipped diagnostic log to the server's device-services logging endpoint. Archives over
 * 200 MB are rejected before any work is done. From 10 MB up, the zip manager splits the archive
 * into segments, and each piece is posted separately. The result is taken from the last post's
 * response, and any exception becomes a failed result with status None.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common;
using EvviNo.Hub.Common.Enums;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;
using VELVEREN.Win32.Unified.Rest;

namespace EvviNo.WUA.Diagnostic.Business.LogProcessor
{
    public class LegacyLogProcessor : ILogProcessor
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ILogger<LegacyLogProcessor> logger;
        private readonly IZipFileManager zipFileManager;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IHelper helper;
        private readonly IUemSecureRestClient restClient;

        public LegacyLogProcessor(IZipFileManager zipFileManager, IUnifiedHandler unifiedHandler, IHelper helper, IUemSecureRestClient restClient, IFileSystemWrapper fileSystemWrapper, ILogger<LegacyLogProcessor> logger)
        {
            Enforce.NotNull(zipFileManager, nameof(zipFileManager));
            Enforce.NotNull(unifiedHandler, nameof(unifiedHandler));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(fileSystemWrapper, nameof(fileSystemWrapper));
            Enforce.NotNull(logger, nameof(logger));

            this.zipFileManager = zipFileManager;
            this.unifiedHandler = unifiedHandler;
            this.helper = helper;
            this.restClient = restClient;
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        public async Task<LogProcessorResult> ProcessLogAsync(string zippedFileFullPath)
        {
            var outcome = new LogProcessorResult();
            try
            {
                var maxFileSizeMb = 200;
                // Size is in MiB, bytes divided by 1,048,576; for example, 15,728,640 bytes gives
                // 15.0, which passes the 200 limit but reaches the 10 threshold, so spanning is
                // used.
                var fileSizeInMb = this.fileSystemWrapper.GetLength(zippedFileFullPath) / (1024d * 1024d);
                logger.LogDebug("Zipfile size is {size}", fileSizeInMb);
                if (fileSizeInMb > maxFileSizeMb)
                {
                    logger.LogError("FAIL : Zipfile size exceeded the size limit threshold.");
                    outcome.IsSuccessStatusCode = false;
                    outcome.StatusCode = LogProcessorStatusCode.ZipFileTooBig;
                    return outcome;
                }

                string spannedFileFullPath = Path.Combine(Path.GetDirectoryName(zippedFileFullPath), Path.GetFileNameWithoutExtension(zippedFileFullPath) + "_spanned.zip");
                // Each segment is 9500 × 1024 = 9,728,000 bytes, a little under the 10 MiB
                // spanning threshold.
                var numberBytesInSegment = 9500 * 1024;
                var isSpanningRequired = fileSizeInMb >= 10;
                // When no spanning is done, -1 is stored, so the segment loop below never runs and
                // only the original zip is posted.
                var segmentsCreated = isSpanningRequired ? zipFileManager.SpanZipFile(zippedFileFullPath, spannedFileFullPath, numberBytesInSegment) : -1;
                logger.LogDebug("SegmentsCreated are {segments}", segmentsCreated);
                var uploadedFiles = new List<string>();
                var udid = await unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
                var bundleId = unifiedHandler.GetBundleId();
                // LogType 3 and LogLevel 2 are fixed in the query; the device UDID, platform
                // number and bundle id come from the unified handler.
                var relativePath = string.Format(
                    "/deviceservices/Logging.aspx?UDID={0}&PlatformID={1}&AppBundleID={2}&LogType={3}&LogLevel={4}",
                    udid,
                    (int)unifiedHandler.GetPlatformType(),
                    bundleId,
                    3,
                    2);
                var loggingEndpointUrl = string.Concat("https://", helper.GetServerName(), relativePath);
                // When spanned, the first file posted is the "_spanned.zip" part written by
                // SpanZipFile; otherwise it is the input archive itself.
                var fileName = isSpanningRequired ? spannedFileFullPath : zippedFileFullPath;
                HttpResponseMessage response = await restClient.PostAsFilesAsync(loggingEndpointUrl, new List<string> { fileName }, null, null, AuthenticationLevel.DeviceSecure).ConfigureAwait(false);
                logger.LogInformation("Response status code for {file} is {code}", fileName, response?.StatusCode);
                uploadedFiles.Add(fileName);
                // The loop starts at 1 because the ".zip" part was already posted; with
                // segmentsCreated = 3 it posts name_spanned.z01 and name_spanned.z02, the "00"
                // format padding the index to two digits.
                for (int i = 1; i < segmentsCreated; i++)
                {
                    string spannedfilename = Path.Combine(Path.GetDirectoryName(zippedFileFullPath), Path.GetFileNameWithoutExtension(zippedFileFullPath) + $"_spanned.z{i:00}");
                    // Each ".zNN" segment is renamed to end in ".zip" before upload, so z01 is
                    // sent as name_spanned.z01.zip.
                    fileSystemWrapper.FileMove(Path.GetFullPath(spannedfilename), Path.GetFullPath(spannedfilename) + ".zip");
                    response = await restClient.PostAsFilesAsync(loggingEndpointUrl, new List<string> { spannedfilename + ".zip" }, null, null, AuthenticationLevel.DeviceSecure).ConfigureAwait(false);
                    logger.LogInformation("Response status code for {file} is {code}", spannedfilename + ".zip", response?.StatusCode);
                    uploadedFiles.Add(spannedfilename + ".zip");
                }

                // Only the last response decides the outcome, so an earlier segment's failed post
                // is only logged. A null response throws here, and the catch block turns that into
                // a failed result.
                outcome.IsSuccessStatusCode = response.IsSuccessStatusCode;
                // The HTTP status is mapped by name: if LogProcessorStatusCode has a member
                // spelled like the HttpStatusCode value, that member is used, otherwise None.
                outcome.StatusCode = Enum.TryParse(response.StatusCode.ToString(), out LogProcessorStatusCode code) ? code : LogProcessorStatusCode.None;
                return outcome;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Legacy log processing failed.");
                outcome.IsSuccessStatusCode = false;
                outcome.StatusCode = LogProcessorStatusCode.None;
                return outcome;
            }
        }
    }
}
