/*
 * Uploads an already zipped diagnostics file to the device gateway in three REST steps. It first
 * splits the file into 2 MiB chunks and rejects files over 200 MB. It then posts the total size to
 * open a log transaction, PUTs each chunk under the returned id with up to five uploads in flight
 * and three attempts each, and posts a log record naming the file and chunk count so the server
 * can merge them. Every URL is built from the helper's server name and a device UDID fetched once
 * per call. ProcessLogAsync turns the last HTTP response, or any exception, into a
 * LogProcessorResult.
 */
namespace EvviNo.WUA.Diagnostic.Business.LogProcessor
{
    using Microsoft.Extensions.Logging;
    using global::VELVEREN.Win32.Unified.Handlers;
    using global::VELVEREN.Win32.Unified.Rest;
    using global::VELVEREN.Win32.Utilities.GenericHelper;
    using global::EvviNo.Hub.Common;
    using global::EvviNo.Hub.Win32Agent.Common;
    using global::EvviNo.Hub.Win32Agent.Common.Rest;
    using global::EvviNo.Hub.Win32Agent.Common.Util;
    using global::VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using global::EvviNo.WUA.Diagnostic.Business.LogProcessor.Json;
    using global::EvviNo.Hub.Common.Enums;
    using System.Net.Http;

    /// <summary>
    /// Processes and uploads multi-part logs.
    /// </summary>
    public class MultiPartLogProcessor : ILogProcessor
    {
        private readonly ILogger<MultiPartLogProcessor> logger;
        private readonly IZipFileManager zipFileManager;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IHelper helper;
        private readonly IUemSecureRestClient restClient;

        private readonly IFileSystemWrapper fileSystemWrapper;

        /// <summary>
        /// Initializes a new instance of the MultiPartLogProcessor class.
        /// </summary>
        /// <param name="zipFileManager">The zip file manager.</param>
        /// <param name="unifiedHandler">Unified handler</param>
        /// <param name="helper">registry helper</param>
        /// <param name="restClient">Rest client</param>
        /// <param name="fileSystemWrapper">File System Wrapper</param>
        /// <param name="logger">The logger instance.</param>
        public MultiPartLogProcessor(
            IZipFileManager zipFileManager,
            IUnifiedHandler unifiedHandler,
            IHelper helper,
            IUemSecureRestClient restClient,
            IFileSystemWrapper fileSystemWrapper,
            ILogger<MultiPartLogProcessor> logger)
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
            // Filled in on every exit path; the catch at the end resets it to failure with NONE.
            LogProcessorResult outcome = new LogProcessorResult();

            try
            {
                const int Log_Size_Reference_In_MB = 200;
                // Chunks are 2 * 1024 * 1024 = 2,097,152 bytes, so a 5 MiB file gives three chunks
                // of 2, 2 and 1 MiB; the array length becomes the chunk count sent in the final
                // log request.
                byte[][] chunks = this.zipFileManager.SplitFile(zippedFileFullPath, 2 * 1024 * 1024);

                long blobSize = fileSystemWrapper.GetLength(zippedFileFullPath);
                // Converts bytes to MiB with floating division: 209,715,200 bytes is exactly 200.0
                // and still passes, while one more byte exceeds the limit below.
                double zipFileSizeInMb = blobSize / (1024.0 * 1024.0);
                this.logger.LogDebug("Zipfile size is {size}", zipFileSizeInMb);

                // Oversized files stop here with CLIENT_ERROR before any network call is made.
                if (zipFileSizeInMb > Log_Size_Reference_In_MB)
                {
                    this.logger.LogError($"FAIL : Zipfile size exceeded the size limit threshold.");
                    outcome.IsSuccessStatusCode = false;
                    outcome.StatusCode = LogProcessorStatusCode.CLIENT_ERROR;
                    return outcome;
                }

                int segmentsCreated = chunks.Length;
                this.logger.LogDebug("No. of Chunks are {size}", segmentsCreated);

                // STEP:2 POST:/devicesgateway/devices/{ device_id} /log-transaction
                string deviceUdid = await this.unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
                this.unifiedHandler.GetBundleId();
                // The transaction, chunk and merge URLs all share the
                // /devicesgateway/devices/{udid} prefix on the server from helper.GetServerName,
                // always over https.
                string initiateTransactionMethodName = $"/devicesgateway/devices/{deviceUdid}/log-transaction";
                string initiateTransactionEndpointUrl = $"https://{this.helper.GetServerName()}{initiateTransactionMethodName}";
                string zippedFileName = Path.GetFileName(zippedFileFullPath);
                // Stays Guid.Empty unless the initiate call succeeds, and is only used inside that
                // success branch.
                Guid transactionId = Guid.Empty;
                this.logger.LogInformation("zippedFileName = {zippedFileName}, blobSize={blobSize}", zippedFileName, blobSize);
                Dictionary<string, string> customHeaders = new Dictionary<string, string>()
                {
                    { "Accept", "application/json" },
                };

                // The declared total size is the file length on disk, the same value checked
                // against the 200 MB limit.
                InitiateTransactionRequestModel model = new InitiateTransactionRequestModel()
                {
                    TotalBlobSize = blobSize,
                    FileExtension = "zip",
                };

                // The model is sent as JSON using the snake_case names from its JsonProperty
                // attributes.
                HttpResponseMessage? httpResponseMessage = await this.restClient.PostAsJsonAsync(
                    initiateTransactionEndpointUrl, model, headers: customHeaders).ConfigureAwait(false);
                this.logger.LogInformation("Response status code for {initiateTransactionEndpointUrl} is {StatusCode}", initiateTransactionEndpointUrl, httpResponseMessage?.StatusCode);

                // Only a success response leads to the upload and merge steps; otherwise
                // httpResponseMessage still holds the initiate response, and its status is what
                // the method reports.
                if (httpResponseMessage?.IsSuccessStatusCode == true)
                {
                    InitiateTransactionResponseModel? responseModel = await httpResponseMessage.ReadAsJsonAsync<InitiateTransactionResponseModel?>().ConfigureAwait(false);
                    transactionId = responseModel.TransactionUuid;
                    // The server's chunk size limit is only logged; the chunks were already cut at
                    // the fixed 2 MiB size above.
                    int maxAllowedChunkSizeInKb = responseModel.MaxAllowedChunkSizeInKB;
                    this.logger.LogInformation("Transaction ID = {transactionId}, maxAllowedChunkSizeInKb= {maxAllowedChunkSizeInKb}", transactionId, maxAllowedChunkSizeInKb);


                    // STEP:3 PUT:/devicesgateway/devices/{device_id}/log-transaction/{transaction_id}/chunk/{chunk_sequence_no}
                    await this.UploadChunksAsync(chunks, deviceUdid, transactionId).ConfigureAwait(false);
                    // Reached only when UploadChunksAsync returns normally, meaning every chunk
                    // succeeded; a failed chunk throws into the outer catch and the merge request
                    // is never sent.
                    this.logger.LogInformation("All chunks uploaded successfully.");

                    // STEP:4 // POST:/devicesgateway/devices/{device_id}/logs
                    string appBundleId = "com.lanvaren.windowsprotectionagent";
                    string appVersion = helper.GetCurrentAgentVersion();
                    this.logger.LogInformation("appBundleId={appBundleId}, appVersion={appVersion}", appBundleId, appVersion);

                    // TotalChunks carries the count of chunks uploaded under the same transaction
                    // id, while the level, source and type are fixed strings.
                    var mergeRequestModel = new CreateLogRequestModel()
                    {
                        // Log Properties
                        TransactionUuid = transactionId,
                        FilenameWithExtension = zippedFileName,
                        AppBundleId = appBundleId.ToString(),
                        AppVersion = appVersion.ToString(),
                        LogLevel = "DEBUG",
                        LogSource = "ADMIN",
                        LogType = "APP_LOG",
                        TotalChunks = segmentsCreated,
                    };

                    customHeaders = new Dictionary<string, string>()
                    {
                        { "Accept", "application/json" },
                    };

                    string mergeTransactionMethodName = $"/devicesgateway/devices/{deviceUdid}/logs";
                    string mergeTransactionEndpointUrl = $"https://{this.helper.GetServerName()}{mergeTransactionMethodName}";
                    this.logger.LogInformation("mergeTransactionEndpointUrl = {mergeTransactionEndpointUrl}", mergeTransactionEndpointUrl);
                    // Overwrites httpResponseMessage, so on this path the method's result comes
                    // from the merge response rather than the initiate one.
                    httpResponseMessage = await this.restClient.PostAsJsonAsync(mergeTransactionEndpointUrl, mergeRequestModel, headers: customHeaders).ConfigureAwait(false);
                    this.logger.LogInformation("Response status code for mergeTransaction is {statuscode}", httpResponseMessage?.StatusCode);

                    if (httpResponseMessage?.IsSuccessStatusCode == true)
                    {
                        this.logger.LogInformation("Chunks merged successfully.");
                    }
                }

                LogProcessorStatusCode enumResult;
                // IsSuccessStatusCode comes from whichever response was assigned last: the merge
                // response after a full upload, otherwise the initiate response.
                outcome.IsSuccessStatusCode = httpResponseMessage!.IsSuccessStatusCode;
                // The HttpStatusCode is mapped by name into LogProcessorStatusCode, with NONE when
                // the enum has no matching member. A code with no HttpStatusCode name prints as
                // digits, which Enum.TryParse reads as a numeric value.
                outcome.StatusCode = Enum.TryParse(httpResponseMessage.StatusCode.ToString(), out enumResult)
                    ? enumResult
                    : LogProcessorStatusCode.NONE;
                return outcome;
            }
            catch (Exception ex)
            {
                // Any exception, including the one thrown after failed chunk uploads, ends as a
                // failed result with NONE instead of propagating.
                this.logger.LogError(ex, "Multi Part log procesing failed.");
                outcome.IsSuccessStatusCode = false;
                outcome.StatusCode = LogProcessorStatusCode.NONE;
                return outcome;
            }
        }

        /// <summary>
        /// Uploads the chunks of a file to the server using multipart file upload.
        /// </summary>
        /// <param name="chunks">Chunk data</param>
        /// <param name="deviceUdid">Device Udid</param>
        /// <param name="transactionId">Transacation ID</param>
        /// <returns>A task that completes when all chunks were processed.</returns>
        public async Task UploadChunksAsync(
            byte[][] chunks,
            string deviceUdid,
            Guid transactionId)
        {
            try
            {
                // Allows at most five chunk uploads at once; the loop waits for a free slot before
                // queuing the next task, so uploads start in index order.
                SemaphoreSlim semaphore = new SemaphoreSlim(5);
                List<Task> tasks = new List<Task>();
                // Holds the zero-based indexes of chunks that used up all attempts; only its count
                // is read after every task finishes.
                ConcurrentBag<int> failedChunks = new ConcurrentBag<int>();

                for (int chunk_index = 0; chunk_index < chunks.Length;)
                {
                    await semaphore.WaitAsync().ConfigureAwait(false);
                    // Copies the loop index because a for-loop variable is shared by all
                    // iterations. Without the copy, a task could read a later value of chunk_index
                    // and upload the wrong chunk or index past the array.
                    int currentChunkIndex = chunk_index;
                    tasks.Add(Task.Run(async () =>
                    {
                        try
                        {
                            bool success = false;
                            int retries = 0;
                            // Allows up to three attempts with a fixed 2000 ms pause between them
                            // and none after the last. A chunk that always fails therefore waits
                            // about 4 seconds, plus its request times, while holding a semaphore
                            // slot.
                            int delayBetweenRetriesMs = 2000;

                            while (!success && retries < 3)
                            {
                                try
                                {
                                    // Sequence numbers sent to the server are one-based: index 0
                                    // goes to chunk/1, so a three-chunk file uses chunk/1 through
                                    // chunk/3, matching TotalChunks in the merge request.
                                    string uploadChunkMethodName = $"/devicesgateway/devices/{deviceUdid}/log-transaction/{transactionId}/chunk/{currentChunkIndex + 1}";
                                    Dictionary<string, string> customHeaders = new Dictionary<string, string>()
                                    {
                                        { "Accept", "application/octet-stream" },
                                    };
                                    string uploadChunkEndpointUrl = $"https://{this.helper.GetServerName()}{uploadChunkMethodName}";
                                    this.logger.LogInformation("uploadChunkEndpointUrl = {uploadChunkEndpointUrl}", uploadChunkEndpointUrl);
                                    HttpResponseMessage? httpUploadResponseMessage = await this.restClient.PutAsync(
                                        uploadChunkEndpointUrl,
                                        new ByteArrayContent(chunks[currentChunkIndex]),
                                        headers: customHeaders)
                                        .ConfigureAwait(false);

                                    if (httpUploadResponseMessage?.IsSuccessStatusCode == true)
                                    {
                                        // The body is read as BlobChunkTransactionResponse but
                                        // discarded; only the HTTP status decides whether the
                                        // chunk counts as uploaded.
                                        _ = await httpUploadResponseMessage.ReadAsJsonAsync<BlobChunkTransactionResponse>().ConfigureAwait(false);
                                        this.logger.LogInformation("Chunk {chunkIndex} uploaded successfully", currentChunkIndex + 1);
                                        success = true;
                                    }
                                    else
                                    {
                                        this.logger.LogWarning("Failed to upload chunk {chunkIndex}. Status Code: {statusCode}, Retry: {retryCount}", currentChunkIndex + 1, httpUploadResponseMessage.StatusCode, retries + 1);
                                        // A non-success status and an exception each count as one
                                        // attempt toward the limit of three.
                                        retries++;
                                        if (retries < 3)
                                        {
                                            await Task.Delay(delayBetweenRetriesMs).ConfigureAwait(false);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    this.logger.LogError(ex, "Error while uploading chunk {chunkIndex}. Retry: {retryCount}", currentChunkIndex + 1, retries + 1);
                                    retries++;
                                    if (retries < 3)
                                    {
                                        await Task.Delay(delayBetweenRetriesMs).ConfigureAwait(false);
                                    }
                                }
                            }

                            // A chunk that used all three attempts is recorded, but the other
                            // uploads carry on.
                            if (!success)
                            {
                                lock (failedChunks)
                                {
                                    failedChunks.Add(currentChunkIndex);
                                    this.logger.LogError("Chunk {chunkIndex} failed to upload after {maxRetries} attempts.", currentChunkIndex + 1, 3);
                                }
                            }
                        }
                        finally
                        {
                            // Releasing in finally frees the slot even when the task throws, so
                            // the loop waiting in WaitAsync can always move on.
                            semaphore.Release();
                        }
                    }));

                    chunk_index++;
                }

                // Waits for every upload, including those still running when the last chunk was
                // queued, before checking for failures.
                await Task.WhenAll(tasks);

                if (failedChunks.Count > 0)
                {
                    this.logger.LogError("Total failed chunks: {count}", failedChunks.Count);
                    // Throwing here makes ProcessLogAsync skip the merge request and report
                    // failure.
                    throw new InvalidOperationException($"{failedChunks.Count} chunk(s) failed to upload.");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Uploading Chunks failed.");
                // Rethrows after logging, keeping the original stack, so the caller still sees the
                // failure.
                throw;
            }
        }
    }
}
