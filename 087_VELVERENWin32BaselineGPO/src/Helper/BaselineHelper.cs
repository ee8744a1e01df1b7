/*
 * Supports applying baselines on the device. It prepares downloaded baseline folders by extracting
 * the single zip, moving metadata files and archiving the zip under a BaselineZip folder, and it
 * checks archived zips against the stored hash. It launches external tools and judges their exit
 * codes. Most tools go through StartProcessAndHandleExitCode, which hands timing to the injected
 * process runner; one executable instead receives its content over an anonymous pipe. Client,
 * server and hub feature flags are combined into gates, and per-user desired baseline lists and a
 * status summary string are kept in the agent settings store. The class keeps no state of its own
 * beyond injected services and read-only statics.
 */
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.HashValidator;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using Polly;
using HashAlgorithm = Core.Model.HashAlgorithm;
using VELVEREN.Win32.Unified.Handlers;
using System.IO.Pipes;
using Newtonsoft.Json;
using EvviNo.Hub.Common;

namespace VELVEREN.Win32.BaselineGPO.Helper;

public class BaselineHelper : IBaselineHelper
{
    private readonly IAwProcess awProcess;
    private readonly IHelper helper;
    private readonly IFeatureHelper featureHelper;
    private readonly ILogger<BaselineHelper> logger;
    private readonly IUnifiedHandler unifiedHandler;
    private readonly IFileSystemWrapper fileSystemWrapper;
    private readonly IBaselineApiService baselineApiService;
    private readonly IBaselineStatusService baselineStatusService;
    private readonly IHashValidator hashValidator;
    private readonly IAgentSettingBusiness agentSettingBusiness;

    /// <summary>
    /// 60 000 ms, the normal timeout passed on each launch by StartLgpoProcess, StartSecEditProcess
    /// and StartAuditPolProcess.
    /// </summary>
    private static readonly int DefaultProcessTimeoutInMs = Convert.ToInt32(TimeSpan.FromSeconds(60).TotalMilliseconds);
    /// <summary>
    /// 30 000 ms, given to the process runner as its extended timeout next to the default one; how
    /// the two combine is decided by that runner.
    /// </summary>
    private static readonly int ExtendedProcessExtendedTimeoutInMs = Convert.ToInt32(TimeSpan.FromSeconds(30).TotalMilliseconds);

    /// <summary>
    /// Statuses meaning a baseline was processed, whether it succeeded or not.
    /// IsBaselineZipAlreadyDownloadedAsync lets a saved record in any of these reuse its archived
    /// zip.
    /// </summary>
    private static readonly HashSet<Status> AppliedAndFailedStatuses = new HashSet<Status>
    {
        Status.Applied, Status.SettingConflicts, Status.Drifted, Status.Failed
    };

    /// <summary>
    /// The same set without Failed; ComputeBaselineStatusHashAsync includes only baselines in these
    /// statuses.
    /// </summary>
    private static readonly HashSet<Status> AppliedStatuses = new HashSet<Status>
    {
        Status.Applied, Status.SettingConflicts, Status.Drifted
    };
    /// <summary>
    /// Per-user settings key, filled with a Guid. Save and read both format a Guid rather than the
    /// raw input string, so they build identical keys even when the read path gets the id in
    /// another letter case.
    /// </summary>
    private static readonly string KeyPrefix = "BaselineDesiredState_{0}";


    public BaselineHelper(ILogger<BaselineHelper> logger, IAwProcess awProcess, IHelper helper, IUnifiedHandler unifiedHandler,
        IFeatureHelper featureHelper, IFileSystemWrapper fileSystemWrapper, IBaselineApiService baselineApiService,
        IBaselineStatusService baselineStatusService,IHashValidator hashValidator, IAgentSettingBusiness agentSettingBusiness)
    {
        this.logger = logger;
        this.awProcess = awProcess;
        this.helper = helper;
        this.unifiedHandler = unifiedHandler;
        this.featureHelper = featureHelper;
        this.fileSystemWrapper = fileSystemWrapper;
        this.baselineApiService = baselineApiService;
        this.baselineStatusService = baselineStatusService;
        this.hashValidator = hashValidator;
        this.agentSettingBusiness = agentSettingBusiness;
    }
    #region Process Helper

    /// <summary>
    /// Resets a folder to the contents of its zip. It picks the first file whose extension equals
    /// ".zip" exactly (".ZIP" does not match), deletes every other file and every subdirectory,
    /// extracts the zip into the same folder and then deletes the zip. With no zip present, the
    /// folder is left untouched.
    /// </summary>
    public void UnZipFile(string filePath)
    {
        var directory = new DirectoryInfo(filePath);
        var zipFile = fileSystemWrapper.GetFiles(directory).FirstOrDefault(fileInfo => fileInfo.Extension.Equals(".zip"));

        if (zipFile == null)
        {
            return;
        }

        // The name comparison ignores case, so the chosen zip is the only file that survives; any
        // other zip files are deleted too.
        foreach (var file in fileSystemWrapper.GetFiles(directory))
        {
            if (!file.Name.Equals(zipFile.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                fileSystemWrapper.DeleteFile(file.FullName);
            }
        }

        foreach (var subDirectory in fileSystemWrapper.GetDirectories(directory))
        {
            fileSystemWrapper.DeleteDirectory(subDirectory.FullName, true);
        }

        logger.LogDebug("Retrieving the zip file {zipFile} from the target folder {filePath}", zipFile, filePath);
        // Extraction runs after the cleanup, so leftovers from an earlier extraction cannot mix
        // with the new contents.
        fileSystemWrapper.Unzip(zipFile.FullName, filePath);
        logger.LogDebug("Completed extracting the zip file to the target folder");
        fileSystemWrapper.DeleteFile(zipFile.FullName);
        logger.LogDebug("Deleted the zip file");
    }

    public Task UpdateBaselineStatusAsync(BaselineStatusPayload baselineStatusPayload) => baselineApiService.UpdateBaselineStatusAsync(baselineStatusPayload);

    /// <summary>
    /// Runs action up to maxAttempts times and stops at the first success. The delay comes only
    /// before a retry, so maxAttempts = 3 means at most three calls and two waits. Each failure is
    /// logged and kept, and if every attempt fails an AggregateException holding them all is
    /// thrown. With maxAttempts of zero or less the action never runs and the thrown exception is
    /// empty.
    /// </summary>
    public async Task RetryAsync(Func<Task> action, TimeSpan retryInterval, int maxAttempts)
    {
        List<Exception> exceptions = [];
        var attempts = 0;

        while (attempts < maxAttempts)
        {
            try
            {
                if (attempts > 0)
                {
                    await Task.Delay(retryInterval).ConfigureAwait(false);
                }

                await action().ConfigureAwait(false);
                return;
            }
            catch (Exception ex)
            {
                logger.LogError("{Exception}", ex);
                exceptions.Add(ex);
            }

            attempts++;
        }

        throw new AggregateException(exceptions);
    }

    /// <summary>
    /// Launches the executable with an outbound anonymous pipe, writes content to it as UTF-8 and
    /// requires a Success exit code. The method either returns true or throws.
    /// </summary>
    public bool ExecuteUemProcessWithPipeStream(string content, string userSessionId, string executablePath, bool isMachinePolicy, bool revertLatest = false)
    {
        var response = string.Empty;
        using var process = new Process();

        process.StartInfo.FileName = executablePath;
        logger.LogDebug("Started initiating the UEMBaseline exe from path {executablePath}", executablePath);

        process.StartInfo.UseShellExecute = false;
        process.StartInfo.RedirectStandardError = true;
        process.StartInfo.StandardErrorEncoding = Encoding.UTF8;

        // The pipe's single access rule grants full control to the LocalSystem account.
        var pipeSecurity = new PipeSecurity();
        var localSystemSId = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
        pipeSecurity.AddAccessRule(new PipeAccessRule(localSystemSId, PipeAccessRights.FullControl, AccessControlType.Allow));

        var client = new AnonymousPipeServerStreamWrapper(PipeDirection.Out, HandleInheritability.Inheritable, 1024, pipeSecurity);
        using (var pipeClient = client.ServerStream)
        {
            // The child receives the pipe only as this handle string on its command line; the pipe
            // was created with an inheritable handle so the child can open it.
            var pipeClientHandle = pipeClient.GetClientHandleAsString();

            // revertLatest takes precedence: when it is set, -revertAll is never added, and
            // non-empty content is still written afterwards. Without it, null or empty content
            // adds -revertAll and nothing is written.
            if (revertLatest)
            {
                pipeClientHandle = "-revertLatest " + pipeClientHandle;
            }
            else if (string.IsNullOrEmpty(content))
            {
                pipeClientHandle = "-revertAll " + pipeClientHandle;
            }

            // For user policies the session id follows the handle, e.g. "-revertAll 1234 2";
            // machine policies pass only the handle.
            if (isMachinePolicy)
            {
                process.StartInfo.Arguments = pipeClientHandle;
            }
            else
            {
                process.StartInfo.Arguments = $"{pipeClientHandle} {userSessionId}";
            }

            process.Start();
            // After the child has inherited the client handle, the local copy is released so the
            // child holds the only client end; otherwise the pipe would stay open after the child
            // exits.
            pipeClient.DisposeLocalCopyOfClientHandle();
            if (!string.IsNullOrEmpty(content))
            {
                byte[] data = Encoding.UTF8.GetBytes(content);
                try
                {
                    pipeClient.Write(data, 0, data.Length);
                    // WaitForPipeDrain blocks until the child has read everything written. A write
                    // failure is recorded in the response text instead of being thrown, so the
                    // exit code still decides the outcome.
                    pipeClient.WaitForPipeDrain();
                }
                catch (Exception ex)
                {
                    response = $"Exception when writing to pipe: {ex.Message}\r\n\r\n";
                }
            }
        }
        // The pipe has been disposed by now, which closes the write end so the child sees the end
        // of its input. Stderr is read to the end before WaitForExit so that a child filling the
        // stderr buffer cannot stall while this method waits.
        response += "Stderr:\r\n" + process.StandardError.ReadToEnd();

        logger.LogDebug("Response from UEMBaseline {response}", response);

        process.WaitForExit();
        // The raw exit code is cast to the enum without checking that it is a defined value;
        // anything other than Success counts as failure.
        var exitCode = (UemBaselineStatusCode)process.ExitCode;

        logger.LogDebug("Exit code of the exe {exitCode}", exitCode.ToString());
        if (exitCode != UemBaselineStatusCode.Success)
        {
            throw new Exception("Failed to apply policies from add policy step.");
        }

        return exitCode == UemBaselineStatusCode.Success;
    }

    /// <summary>
    /// Exit codes 0 and 1 count as success, with 1 named Reboot in the predicate; exceptions during
    /// the run give false.
    /// </summary>
    public bool StartLgpoProcess(string executablePath, string arguments = null)
    {
        return StartProcessAndHandleExitCode(executablePath, arguments, (exitCode) =>
        {
            const int Successful = 0;
            const int Reboot = 1;

            return exitCode is Successful or Reboot;

        }, DefaultProcessTimeoutInMs, ExtendedProcessExtendedTimeoutInMs);
    }

    /// <summary>
    /// Every exit code is accepted, so false comes back only when launching or running the process
    /// throws.
    /// </summary>
    public bool StartSecEditProcess(string executablePath, string arguments = null)
    {
        return StartProcessAndHandleExitCode(executablePath, arguments, _ =>
        {
            // No need to check for success or exit code 1888, as settings already exist on the local policy and are no longer valid.The Normal Apply failed/succeeded with existing settings before remediation.
            return true;

        }, DefaultProcessTimeoutInMs, ExtendedProcessExtendedTimeoutInMs);
    }

    /// <summary>
    /// Only exit code 0 counts as success.
    /// </summary>
    public bool StartAuditPolProcess(string executablePath, string arguments = null)
    {
        return StartProcessAndHandleExitCode(executablePath, arguments, (exitCode) =>
        {
            return exitCode == 0;

        }, DefaultProcessTimeoutInMs, ExtendedProcessExtendedTimeoutInMs);
    }

    public string GetCurrentProcessName() => Process.GetCurrentProcess().ProcessName;

    public Task<string> GetDeviceUUIDAsync() => unifiedHandler.FetchDeviceUdidAsync();

    /// <summary>
    /// Moves metaDataName from targetFolder into fileTypeTargetFolder: it copies over any existing
    /// file there, then deletes the source. The destination folder is created first, so it can
    /// exist even when false is returned because the source file was missing.
    /// </summary>
    public bool CreateFolderForGPOFileType(string targetFolder, string fileTypeTargetFolder, string metaDataName)
    {
        // Create folder to store required GPO file type in each baselines folder.
        if (!fileSystemWrapper.IsDirectoryExists(fileTypeTargetFolder))
        {
            fileSystemWrapper.CreateDirectory(fileTypeTargetFolder);
        }

        var sourceFile = Path.Combine(targetFolder, metaDataName);
        var targetFile = Path.Combine(fileTypeTargetFolder, metaDataName);

        logger.LogDebug("Copies the file from folder {sourceFile} to {targetFile}", sourceFile, targetFile);

        if (!fileSystemWrapper.IsFileExists(sourceFile))
        {
            logger.LogError("File does not exist {sourceFile} and could not copy the file to {targetFile}", sourceFile, targetFile);
            return false;
        }

        fileSystemWrapper.CopyFile(sourceFile, targetFile, true);

        logger.LogDebug("Deletes file from folder {sourceFile}", sourceFile);
        fileSystemWrapper.DeleteFile(sourceFile);
        return true;
    }

    /// <summary>
    /// Archives the first .zip found in the target folder as BaselineZip/&lt;BaselineUuid&gt;.zip
    /// under baselineFolder, whatever the zip's own name is. An empty targetFolder defaults to
    /// baselineFolder/&lt;BaselineUuid&gt;: with baselineFolder B and uuid X, it reads from B/X and
    /// writes B/BaselineZip/X.zip, overwriting an older copy. If no zip is found, nothing is
    /// created.
    /// </summary>
    public void CopyZipFile(PayloadResult response, string baselineFolder, string targetFolder = "")
    {
        var zipFolder = Path.Combine(baselineFolder, "BaselineZip");
        var zipFilePath = Path.Combine(zipFolder, $"{response.BaselineUuid}.zip");
        if (string.IsNullOrEmpty(targetFolder))
        {
            targetFolder = Path.Combine(baselineFolder, response.BaselineUuid.ToString());
        }

        var directory = new DirectoryInfo(targetFolder);
        var zipFile = fileSystemWrapper.GetFiles(directory).FirstOrDefault(fileInfo => fileInfo.Extension.Equals(".zip"));

        if (zipFile == null)
        {
            return;
        }

        if (!fileSystemWrapper.IsDirectoryExists(zipFolder))
        {
            fileSystemWrapper.CreateDirectory(zipFolder);
        }

        fileSystemWrapper.CopyFile(zipFile.FullName, zipFilePath, true);
    }

    public Task UpdateBaselineHashAndIdAsync(List<BaselineStatusModel> baselineStatusModels, List<PayloadResult> payloadResults) => baselineStatusService.UpdateBaselineHashAndIdAsync(baselineStatusModels, payloadResults);
    #endregion

    #region Utilized in desired
    /// <summary>
    /// Looks for a file named Metadata.json in the folder; the existence check runs twice, once for
    /// the log message and once for the result.
    /// </summary>
    public bool ContainsMetadataFile(string targetFolder)
    {
        logger.LogDebug("target folder {targetFolder} looking for metadata.json file exist {IsFileExists}", targetFolder, fileSystemWrapper.IsFileExists(targetFolder, "Metadata.json"));
        return fileSystemWrapper.IsFileExists(targetFolder, "Metadata.json");
    }
    public Task<Baselines> GetBaselinePayloadAsync() => baselineApiService.GetBaselinePayloadAsync();

    public Task<List<BaselineMetadata>> GetBaselineMetadataAsync(BaselineMetadataRequest metadataRequest)=> baselineApiService.GetBaselineMetadataAsync(metadataRequest);
    #endregion
    
    #region Desired state

    /// <summary>
    /// Both the client-side and the server-side BaselineNoUserSessionFeatureFlag must be on. Both
    /// are queried before they are combined, so each lookup runs even when the first one is off.
    /// </summary>
    public async Task<bool> CanApplyBaselinesWithNoUserSessionAsync()
    {
        var isClientSideBaselineNoUserSessionFFEnabled = await featureHelper.IsFeatureEnabledAsync("BaselineNoUserSessionFeatureFlag").ConfigureAwait(false);
        var isServerSideBaselineNoUserSessionFFEnabled = await agentSettingBusiness.IsServerFeatureEnabledAsync("BaselineNoUserSessionFeatureFlag").ConfigureAwait(false);

        logger.LogDebug("BaselineNoUserSessionFeatureFlag status on Server: {IsServerFFEnabled}, on Client: {IsClientFFEnabled}",
            isServerSideBaselineNoUserSessionFFEnabled, isClientSideBaselineNoUserSessionFFEnabled);

        return isServerSideBaselineNoUserSessionFFEnabled && isClientSideBaselineNoUserSessionFFEnabled;
    }

    /// <summary>
    /// When the coexistence flag is on, the result is replaced by the no-user-session check, so all
    /// three flags must be on. When it is off, the other two flags are not queried.
    /// </summary>
    public async Task<bool> IsBaselineProfileCoexistenceFeatureEnabledAsync()
    {
        var isCoexistenceFFEnabled = await featureHelper.IsFeatureEnabledAsync("BaselineProfileCoexistenceFeatureFlag");
        if (isCoexistenceFFEnabled)
        {
            isCoexistenceFFEnabled = await CanApplyBaselinesWithNoUserSessionAsync().ConfigureAwait(false);
        }

        return isCoexistenceFFEnabled;
    }

    public HashSet<Status> GetAppliedAndFailedStatuses() => AppliedAndFailedStatuses;

    /// <summary>
    /// A session counts as active only when a user is logged on and the helper also confirms that
    /// the session is valid; the validity check is skipped when nobody is logged on.
    /// </summary>
    public async Task<bool> IsActiveUserSessionAsync()
    {
        var isLoggedIn = helper.IsLoggedOn();
        if (isLoggedIn)
        {
            isLoggedIn = await helper.IsValidUserSessionAsync().ConfigureAwait(false);
        }
        
        return isLoggedIn;
    }

    /// <summary>
    /// A zip can be reused only when a saved status record exists, its status is in
    /// AppliedAndFailedStatuses, and IsBaselineZipValid accepts the archived file.
    /// </summary>
    public async Task<bool> IsBaselineZipAlreadyDownloadedAsync(string baselineUuid)
    {
        var validStatuses = GetAppliedAndFailedStatuses();
        var savedBaselineStatus = await baselineStatusService.GetBaselineStatusAsync(baselineUuid).ConfigureAwait(false);

        return savedBaselineStatus != null && validStatuses.Contains(savedBaselineStatus.Status) && IsBaselineZipValid(savedBaselineStatus);
    }

    /// <summary>
    /// Looks for the archive at AgentBinaryPath/Baseline/BaselineZip/&lt;BaselineId&gt;.zip, which
    /// follows the BaselineZip/&lt;id&gt;.zip naming that CopyZipFile writes. The archive is
    /// accepted only if a hash algorithm and a hash were recorded and the file matches them. A null
    /// record, a missing file, missing hash data or a mismatch all return false.
    /// </summary>
    public bool IsBaselineZipValid(BaselineStatusModel savedBaseline)
    {
        bool result = false;
        if (savedBaseline != null)
        {
            var baselineZipPath = Path.Combine(Path.Combine(Path.Combine(helper.AgentBinaryPath, "Baseline"), "BaselineZip"), savedBaseline.BaselineId + ".zip");
            if (!fileSystemWrapper.IsFileExists(baselineZipPath))
            {
                return false;
            }

            if (savedBaseline.HashType == HashAlgorithm.None || string.IsNullOrEmpty(savedBaseline.BaselineHash))
            {
                logger.LogError("Baseline hash or the algorithm type does not exist for Baseline {BaselineName}", savedBaseline.BaselineName);
                return false;
            }

            if (!hashValidator.Validate(baselineZipPath, savedBaseline.HashType, savedBaseline.BaselineHash))
            {
                logger.LogError("Hash validation failed for Baseline {BaselineName}", savedBaseline.BaselineName);
                return false;
            }

            result = true;
        }

        return result;

    }

    public HashSet<Status> GetAppliedStatuses() => AppliedStatuses;
    /// <summary>
    /// The result is not a digest but a concatenation of one entry per baseline whose status is in
    /// AppliedStatuses. Entries are ordered by BaselineId, so the value does not depend on storage
    /// order; ids A and B at versions 1 and 2 give "A|1|&lt;A's
    /// InstalledInUserSession&gt;|B|2|&lt;B's InstalledInUserSession&gt;|". No statuses, no applied
    /// baselines or any exception all give an empty string.
    /// </summary>
    public async Task<string> ComputeBaselineStatusHashAsync()
    {
        try
        {
            var allBaselineStatuses = await baselineStatusService.GetBaselineStatusesAsync().ConfigureAwait(false);
            if (allBaselineStatuses == null || allBaselineStatuses.Count == 0)
            {
                return string.Empty;
            }

            var appliedStatuses = GetAppliedStatuses();

            var appliedBaselines = allBaselineStatuses
                .Where(b => appliedStatuses.Contains(b.Status))
                .OrderBy(b => b.BaselineId)
                .Select(b => $"{b.BaselineId}|{b.BaselineVersion}|{b.InstalledInUserSession}|");

            var combined = string.Concat(appliedBaselines);

            if (combined.Length == 0)
            {
                logger.LogDebug("No applied baselines found after filtering, returning empty hash");
                return string.Empty;
            }

            logger.LogDebug("Computed baseline status hash: {Hash}", combined);
            return combined;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error computing baseline status hash");
            return string.Empty;
        }
    }

    /// <summary>
    /// Reads the value that SaveAppliedStatusHashAsync stored under AppliedBaselineStatusHash. A
    /// missing setting, a null value or a lookup error all give an empty string, the same value
    /// ComputeBaselineStatusHashAsync returns when nothing is applied.
    /// </summary>
    public async Task<string> GetAppliedStatusHashAsync()
    {
        try
        {
            var setting = await agentSettingBusiness
                .GetSettingsAsync("AppliedBaselineStatusHash").ConfigureAwait(false);

            return setting?.Value ?? string.Empty;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error retrieving applied baseline status hash");
            return string.Empty;
        }
    }

    /// <summary>
    /// Failures are logged and swallowed, so callers cannot tell whether the value was stored.
    /// </summary>
    public async Task SaveAppliedStatusHashAsync(string computedHash)
    {
        try
        {
            await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = "AppliedBaselineStatusHash",
                Value = computedHash
            }).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error saving computed baseline status hash");
        }
    }

    /// <summary>
    /// All four must hold: the hub-side flag, baseline support in the featureHelper type check, the
    /// server-side WindowsBaselineDSMFeatureFlag and the coexistence gate, which itself needs three
    /// flags. Every check is evaluated before they are combined, so each lookup runs even if an
    /// earlier one is false.
    /// </summary>
    public async Task<bool> IsBaselineDeliveryViaDsmSupported()
    {
        var isBaselineHubSideFeatureFlagEnabled = await featureHelper.IsFeatureEnabledAsync("BaselineDeliveryViaDsmFeatureFlag").ConfigureAwait(false);
        var isBaselineSupportedOnDsm = featureHelper.IsSupportedTypeOnDsm(LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.BASELINE);
        var isBaselineServerSideFeatureFlagEnabled = await agentSettingBusiness.IsServerFeatureEnabledAsync("WindowsBaselineDSMFeatureFlag").ConfigureAwait(false);
        var isBaselineProfileCoexistenceFeatureFlagEnabled = await IsBaselineProfileCoexistenceFeatureEnabledAsync().ConfigureAwait(false);

        logger.LogDebug("WindowsBaselineDSMFeatureFlag status on Server: {IsServerFFEnabled}, on Hub: {IsHubFFEnabled}, Coexistence enabled: {IsBaselineProfileCoexistenceFeatureEnabled} ",
            isBaselineServerSideFeatureFlagEnabled, isBaselineHubSideFeatureFlagEnabled, isBaselineProfileCoexistenceFeatureFlagEnabled);

        return isBaselineHubSideFeatureFlagEnabled && isBaselineSupportedOnDsm
            && isBaselineServerSideFeatureFlagEnabled && isBaselineProfileCoexistenceFeatureFlagEnabled;
    }
    /// <summary>
    /// Stores the user's desired baseline ids as a JSON array under the per-user key, and a null
    /// list is stored as "[]". An empty Guid is logged and nothing is saved.
    /// </summary>
    public async Task SaveDesiredBaselinesForUserAsync(Guid enrollmentUserUuid, List<Guid> baselineUuids)
    {
        if (enrollmentUserUuid == Guid.Empty)
        {
            logger.LogError("Enrollment user uuid is empty. Cannot save desired baselines for user.");
            return;
        }

        var key = string.Format(KeyPrefix, enrollmentUserUuid);
        var valueJson = JsonConvert.SerializeObject(baselineUuids ?? []);

        await agentSettingBusiness
            .SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = key,
                Value = valueJson
            })
            .ConfigureAwait(false);

        logger.LogDebug("Saved cached desired baselines for enrollment user {EnrollmentUserUuid}, baseline {BaselineUuids}", enrollmentUserUuid, string.Join(",", baselineUuids ?? []));
    }

    /// <summary>
    /// The id is parsed into a Guid before the key is built, so its letter case does not matter.
    /// Null is returned when the id does not parse, no entry exists or the stored JSON cannot be
    /// read, which keeps "nothing cached" apart from a cached empty list.
    /// </summary>
    public async Task<List<Guid>> GetDesiredBaselineUuidsForUserAsync(string enrollmentUserUuid)
    {
        if (!Guid.TryParse(enrollmentUserUuid, out var enrollmentUserGuid))
        {
            logger.LogError("Enrollment user uuid is empty. Cannot retrieve desired baselines for user.");
            return null;
        }

        var key = string.Format(KeyPrefix, enrollmentUserGuid);
        AgentSettingModel settings = await agentSettingBusiness.GetSettingsAsync(key).ConfigureAwait(false);

        if (settings == null)
        {
            return null;
        }
        // The Stored value is the serialized List<Guid>
        try
        {
            return JsonConvert.DeserializeObject<List<Guid>>(settings.Value);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to deserialize cached desired baseline entry for {EnrollmentUserUuid}", enrollmentUserUuid);
            return null;
        }
    }
    #endregion

    #region Private Method
    /// <summary>
    /// Create Process with Executable path and arguments 
    /// </summary>
    /// <param name="executablePath">Path to the executable file.</param>
    /// <param name="arguments">Arguments to pass to the executable.</param>
    private Process CreateProcess(string executablePath, string arguments = null)
    {
        // Builds a windowless, hidden process with stdin, stdout and stderr redirected, which
        // requires UseShellExecute to be false. Null arguments become an empty string.
        return new Process
        {
            StartInfo =
            {
                FileName = executablePath,
                Arguments = arguments ?? string.Empty,
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardError = true,
                StandardErrorEncoding = Encoding.UTF8,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            }
        };
    }

    /// <summary>
    /// Start the process and handle the exit code.
    /// </summary>
    /// <param name="executablePath">Path to the executable file.</param>
    /// <param name="arguments">Arguments to pass to the executable.</param>
    /// <param name="isSuccessful">Function to determine if the process is successful.</param>
    /// <returns>Whether the process was successful.</returns>
    private bool StartProcessAndHandleExitCode(string executablePath, string arguments, Func<int, bool> isSuccessful, int timeout, int? extendedTimeout = null)
    {
        // The runner executes the process with the given timeouts and returns its exit code, and
        // the predicate maps that code to success. Any exception from the runner or the predicate
        // is logged and turned into false; exitCode is still null in that log when the runner
        // itself threw.
        using var process = CreateProcess(executablePath, arguments);

        int? exitCode = null;
        try
        {
            logger.LogInformation(
                "[Baseline] Starting process. Path: {path}, Argument: {arg}, Timeout: {timeout}, Extended timeout: {extendedTimeout}",
                process.StartInfo.FileName, process.StartInfo.Arguments, timeout, extendedTimeout);

            exitCode = awProcess.ExecuteProcess(process, timeout, extendedTimeout);

            var isProcessSuccessful = isSuccessful(exitCode.Value);
            var status = isProcessSuccessful ?
                $"[Baseline] Successfully executed process. Path: {process.StartInfo.FileName}, Argument: {process.StartInfo.Arguments}, Exit code: {exitCode}" :
                $"[Baseline] Failed to execute process. Path: {process?.StartInfo.FileName}, Argument: {process?.StartInfo.Arguments}, Exit code: {exitCode}";
            logger.LogInformation("{status}", status);

            return isProcessSuccessful;
        }
        catch (Exception e)
        {
            logger.LogError(e, "[Baseline] Failed to execute process. Path: {path}, Argument: {arg}, Exit code: {exitCode}", process.StartInfo.FileName, process.StartInfo.Arguments, exitCode);
            return false;
        }
        finally
        {
            // Close releases the process resources before the using declaration disposes the
            // process; both run on every path.
            process?.Close();
        }
    }
    #endregion
}
