/*
 * Runs the external LGPO tool to back up, restore and apply local group policy folders, all kept
 * under AgentBinaryPath\Baseline\BaselineBackup. CreateLgpoMasterBackupAsync first checks that the
 * executable exists and is signed. It then either takes one combined backup in LGPOBackup or, when
 * baselines can be applied with no user session, keeps separate machine-only and user-only backups
 * and migrates any combined backup into them. RestoreLgpoMasterBackup prefers the combined folder
 * and otherwise restores the scoped folders that match the session flags. ApplyLgpoBaseline may
 * first clone the folder into a copy with one scope emptied, runs LGPO with /g, and deletes that
 * temporary copy afterwards.
 */
using VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using VELVEREN.Win32.Utilities.FileSignatureValidator;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Model;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.BaselineGPO.CommandExecutor;

public class LgpoCommandExecutor : ILgpoCommandExecutor
{
    private readonly ILogger<LgpoCommandExecutor> logger;
    private readonly IFileSystemWrapper fileSystemWrapper;
    private readonly IFileSignatureValidator fileSignatureValidator;
    private readonly IHelper helper;
    private readonly IBaselineHelper baselineHelper;

    /// <summary>
    /// IsLgpoRequired is a membership test on this list, so only the LGPOCUSTOM and LGPOSEEDED
    /// template types route a request through the LGPO tool.
    /// </summary>
    public readonly List<BaselineTemplateType> LgpoTemplates = new()
    {
        BaselineTemplateType.LGPOCUSTOM,
        BaselineTemplateType.LGPOSEEDED
    };


    /// <summary>
    /// Initializes a new instance of the <see cref="LgpoCommandExecutor"/> class.
    /// </summary>
    /// <param name="logger">An instance of type
    ///  <see cref="ILogger"/> used to log all the messages.
    /// </param>
    /// <param name="fileSystemWrapper">An instance of type
    ///  <see cref="IFileSystemWrapper"/> used for file system operations.
    /// </param>
    /// <param name="fileSignatureValidator">An instance of type
    ///  <see cref="IFileSignatureValidator"/> used for validating file signatures.
    /// </param>
    /// <param name="helper">An instance of type <see cref="IHelper"/>
    /// </param>
    /// <param name="baselineHelper">An instance of type <see cref="IBaselineHelper"/>
    /// </param>
    public LgpoCommandExecutor(ILogger<LgpoCommandExecutor> logger,
        IFileSystemWrapper fileSystemWrapper,
        IFileSignatureValidator fileSignatureValidator,
        IHelper helper, IBaselineHelper baselineHelper)
    {
        this.logger = logger;
        this.fileSystemWrapper = fileSystemWrapper;
        this.fileSignatureValidator = fileSignatureValidator;
        this.helper = helper;
        this.baselineHelper = baselineHelper;
    }

    /// <inheritdoc/>
    public bool IsLgpoRequiredForRequest(IEnumerable<PayloadResult> baselines)
    {
        // True when at least one baseline's template type is in LgpoTemplates; an empty sequence
        // yields false.
        return baselines.Any(baseline => IsLgpoRequired(baseline.BaselineTemplateType));
    }

    /// <inheritdoc/>
    public bool IsLgpoRequired(BaselineTemplateType baselineTemplateType)
    {
        return LgpoTemplates.Contains(baselineTemplateType);
    }

    /// <inheritdoc/>
    public (bool Status, ErrorCodes? ErrorCode) ValidateLgpo(string lgpoPath)
    {
        // Existence is checked before the signature, so a missing file reports LgpoNotExist rather
        // than LgpoNotSigned.
        if (!fileSystemWrapper.IsFileExists(lgpoPath))
        {
            logger.LogError("LGPO.exe not found at {path}", lgpoPath);
            return (false, ErrorCodes.LgpoNotExist);
        }

        // The file must pass the trust and signature check with the signer "Microsoft
        // Corporation"; any other signer gives LgpoNotSigned.
        if (!fileSignatureValidator.VerifyFileTrustAndSignature(lgpoPath, "Microsoft Corporation"))
        {
            logger.LogError("LGPO.exe at {path} is not signed by Microsoft.", lgpoPath);
            return (false, ErrorCodes.LgpoNotSigned);
        }

        return (true, null);
    }

    /// <inheritdoc/>
    public async Task<bool> CreateLgpoMasterBackupAsync(bool isActiveUserSession, bool skipLgpoValidation = false)
    {
        try
        {
            var lgpoPath = helper.GetLGPOPath();
            if (!skipLgpoValidation)
            {
                // Here status indicates next process should continue, both on success/failure.
                var lgpoValidation = ValidateLgpo(lgpoPath);
                if (!lgpoValidation.Status)
                {
                    // Baseline apply shall fail if LGPO doesn't exist. Hence mention it in log.
                    logger.LogError("LGPO validation failed with error code {errorCode}. Skipping LGPO backup.", lgpoValidation.ErrorCode);
                    // Returning true lets the caller go on without a master backup; the failure is
                    // visible only through the log.
                    return true;
                }
            }

            var backupFolder = Path.Combine(helper.AgentBinaryPath, "Baseline", "BaselineBackup");
            var oldBackupFolder = Path.Combine(backupFolder, "LGPOBackup");
            // The scoped machine/user layout is used only when baselines may be applied without a
            // user session; otherwise the single combined folder is used.
            if (await baselineHelper.CanApplyBaselinesWithNoUserSessionAsync().ConfigureAwait(false))
            {
                return CreateScopedMasterBackUps(lgpoPath, backupFolder, oldBackupFolder, isActiveUserSession);
            }

            // v1 Backup is done irrespective of ADMX state.
            fileSystemWrapper.CreateDirectory(oldBackupFolder);
            // Any existing subfolder counts as a backup already taken, so LGPO /b runs only into
            // an empty folder and an earlier master backup is never replaced.
            return fileSystemWrapper.GetDirectories(oldBackupFolder).Any() ||
                   BackupLocalGroupPolicy(lgpoPath, oldBackupFolder);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error while creating LGPO backup.");
            return false;
        }
    }

    /// <inheritdoc/>
    public void RestoreLgpoMasterBackup(BaselineConfiguration config)
    {
        var backupFolder = Path.Combine(helper.AgentBinaryPath, "Baseline", "BaselineBackup");
        var lgpoFolder = Path.Combine(backupFolder, "LGPOBackup");

        // A legacy combined folder wins outright: when it exists, the scoped machine and user
        // folders are not looked at, even if they also exist.
        if (fileSystemWrapper.IsDirectoryExists(lgpoFolder))
        {
            logger.LogInformation("Restoring legacy LGPO backup...");
            RestoreLocalGroupPolicy(lgpoFolder, config);
            return;
        }

        var machineFolder = Path.Combine(backupFolder, "LGPOBackup_Machine");
        var userFolder = Path.Combine(backupFolder, "LGPOBackup_User");
        // The machine backup is skipped in user-only mode, and the user backup needs an active
        // session; with an active session and no user-only flag, both are restored, machine first.
        if (!config.OnlyApplyUserSession && fileSystemWrapper.IsDirectoryExists(machineFolder))
        {
            logger.LogInformation("Restoring machine-scoped LGPO backup...");
            RestoreLocalGroupPolicy(machineFolder, config);
        }

        if (config.IsActiveUserSession && fileSystemWrapper.IsDirectoryExists(userFolder))
        {
            logger.LogInformation("Restoring user-scoped LGPO backup...");
            RestoreLocalGroupPolicy(userFolder, config);
        }
    }

    /// <inheritdoc/>
    public void RestoreLocalGroupPolicy(string targetFolder, BaselineConfiguration baselineConfig)
    {
        logger.LogDebug("Restores the local group policies");
        ApplyLgpoBaseline(targetFolder, baselineConfig);
    }

    /// <inheritdoc/>
    public void ApplyLgpoBaseline(string baselineFolder, BaselineConfiguration baselineConfig)
    {
        string baselineFolderRestored;
        // The folder actually passed to LGPO is chosen here; for example, a folder "X" becomes the
        // clone "X_UserOnly" in user-only mode or "X_MachineOnly" without an active session, and
        // is used as is otherwise.
        if (baselineConfig.OnlyApplyUserSession)
        {
            // Handles the case of retry for previously incompatible user-scoped only polices.
            // In such cases, backup is restored, hence we need to convert back to user scoped only folder.
            baselineFolderRestored = GenerateScopedOnlyLgpoFolder(baselineFolder, true);
        }
        else if (!baselineConfig.IsActiveUserSession)
        {
            // Active user session should have prepared scoped only folders during backup.
            baselineFolderRestored = GenerateScopedOnlyLgpoFolder(baselineFolder, false);
        }
        else
        {
            // General case just proceed with backup as the contents are perfect.
            baselineFolderRestored = baselineFolder;
        }

        logger.LogInformation("Calls LGPO.exe to apply policies from the baseline folder {targetFolder} with ActiveUserSession: {activeUserSession}",
            baselineFolderRestored,
            baselineConfig.IsActiveUserSession);

        const string logArgv1 = "/v";

        // Builds the argument string /g "<folder>" /v; the quotes keep paths with spaces as a
        // single argument.
        var targetFolder = "/g \"" + baselineFolderRestored + "\" " + logArgv1;
        var processStatus = baselineHelper.StartLgpoProcess(helper.GetLGPOPath(), targetFolder);

        // If user scoped baselines was not applied when there was no user session,
        // Target folder shall be deleted after every apply.
        if (!baselineConfig.IsActiveUserSession || baselineConfig.OnlyApplyUserSession)
        {
            fileSystemWrapper.DeleteDirectory(baselineFolderRestored, true);
        }

        if (!processStatus)
        {
            // The message names the caller's folder rather than the temporary clone, which is
            // already deleted at this point.
            throw new InvalidOperationException("Failed to execute the LGPO command to apply the policies in " + baselineFolder);
        }
    }

    /// <inheritdoc/>
    public bool BackupLocalGroupPolicy(string lgpoPath, string destinationDirectory)
    {
        logger.LogDebug("Taking LGPO backup at {destinationDirectory}", destinationDirectory);
        // Builds /b "<destination>". The callers later take the first subfolder of the destination
        // as the backup, so they rely on the backup being written into a subfolder.
        var arguments = "/b \"" + destinationDirectory + "\"";
        return baselineHelper.StartLgpoProcess(lgpoPath, arguments);
    }

    /// <inheritdoc/>
    public void ConvertToScopedOnlyLgpoFolder(string targetDirectory, bool isUserScoped)
    {
        logger.LogDebug("Converting '{targetDirectory}' to a {scope} scoped only LGPO folder.",
            targetDirectory,
            isUserScoped ? "User" : "Machine");

        // To keep one scope, the folder of the other scope (DomainSysvol\GPO\Machine or \User) is
        // emptied but left in place; if it does not exist, the folder is left unchanged.
        var otherScope = isUserScoped ? "Machine" : "User";
        var gpoFolder = Path.Combine(targetDirectory, "DomainSysvol", "GPO", otherScope);
        if (fileSystemWrapper.IsDirectoryExists(gpoFolder))
        {
            fileSystemWrapper.EmptyDirectory(gpoFolder, true);
        }
    }

    /// <summary>
    /// Copies the whole folder to "&lt;folder&gt;_UserOnly" or "&lt;folder&gt;_MachineOnly" and
    /// converts each immediate subfolder, so every backup folder inside keeps only the requested
    /// scope.
    /// </summary>
    private string GenerateScopedOnlyLgpoFolder(string targetFolder, bool isUserScoped)
    {
        var suffix = isUserScoped ? "UserOnly" : "MachineOnly";
        var userScopedOnlyFolder = targetFolder + "_" + suffix;
        logger.LogDebug("Creating {machineOnlyFolder} as a clone of {targetFolder} without the user scoped policies.", userScopedOnlyFolder, targetFolder);
        fileSystemWrapper.CopyDirectory(targetFolder, userScopedOnlyFolder);
        var subFolders = fileSystemWrapper.GetDirectories(userScopedOnlyFolder);
        foreach (var subFolder in subFolders)
        {
            ConvertToScopedOnlyLgpoFolder(subFolder, isUserScoped);
        }

        return userScopedOnlyFolder;
    }

    private bool CreateScopedMasterBackUps(string lgpoPath, string baseFolderPath, string oldBackupFolder, bool isActiveUserSession)
    {
        // isMigrationRequired becomes true only if the legacy folder held at least one subfolder;
        // an empty legacy folder is deleted and fresh backups are still taken below.
        var isMigrationRequired = false;
        var isBackupTaken = true;

        var machineBackUpFolder = Path.Combine(baseFolderPath, "LGPOBackup_Machine");
        var userBackUpFolder = Path.Combine(baseFolderPath, "LGPOBackup_User");
        if (fileSystemWrapper.IsDirectoryExists(oldBackupFolder))
        {
            logger.LogDebug("Splitting existing backup from {oldBackupFolder} into machine and user scoped directories.", oldBackupFolder);
            var directories = fileSystemWrapper.GetDirectories(oldBackupFolder);
            foreach (var directory in directories)
            {
                SplitBackupIntoScopedDirectories(machineBackUpFolder, userBackUpFolder, directory);
                isMigrationRequired = true;
            }

            // Delete old back up, as it is now split into machine and user scoped directories.
            fileSystemWrapper.DeleteDirectory(oldBackupFolder, true);
        }

        // After a migration the method returns at once, even when the user folder is not needed
        // because there is no active session.
        if (isMigrationRequired)
        {
            logger.LogDebug("Backup already taken. No further action required.");
            return true;
        }

        fileSystemWrapper.CreateDirectory(machineBackUpFolder);
        if (isActiveUserSession)
        {
            // The user folder is created only with an active session, so the user-folder checks
            // below are reached only in that case.
            fileSystemWrapper.CreateDirectory(userBackUpFolder);
        }

        // An empty machine folder means no scoped backup exists yet, so a single LGPO backup is
        // taken and serves both scopes.
        if (!fileSystemWrapper.GetDirectories(machineBackUpFolder).Any())
        {
            logger.LogDebug("Creating machine backup as it does not exist.");
            isBackupTaken = BackupLocalGroupPolicy(lgpoPath, machineBackUpFolder);
            if (!isBackupTaken)
            {
                logger.LogError("Failed to take LGPO backup to temporary location.");
                return isBackupTaken;
            }

            var machineBackup = fileSystemWrapper.GetDirectories(machineBackUpFolder).First();
            if (isActiveUserSession)
            {
                var userBackup = Path.Combine(userBackUpFolder, Guid.NewGuid().ToString("b"));
                // The user copy is taken before the machine conversion, because that conversion
                // empties the User folder of machineBackup in place.
                fileSystemWrapper.CopyDirectory(machineBackup, userBackup);
                ConvertToScopedOnlyLgpoFolder(userBackup, true);
            }

            ConvertToScopedOnlyLgpoFolder(machineBackup, false);
        }
        else if (isActiveUserSession && !fileSystemWrapper.GetDirectories(userBackUpFolder).Any())
        {
            logger.LogDebug("Creating User-only backup as only Machine backup exists");
            isBackupTaken = BackupLocalGroupPolicy(lgpoPath, userBackUpFolder);
            if (!isBackupTaken)
            {
                logger.LogError("Failed to take LGPO backup to temporary location.");
                return isBackupTaken;
            }

            var userBackup = fileSystemWrapper.GetDirectories(userBackUpFolder).First();
            ConvertToScopedOnlyLgpoFolder(userBackup, true);
        }

        // Also true when nothing had to be done, such as both scoped backups existing already, or
        // a machine backup existing with no active session.
        return isBackupTaken;
    }

    /// <summary>
    /// Makes two copies of one legacy backup, each under a new upper-case braced GUID name, and
    /// strips the user part from one and the machine part from the other.
    /// </summary>
    private void SplitBackupIntoScopedDirectories(string machineBackUpFolder, string userBackUpFolder, string existingBackupDirectory)
    {
        logger.LogDebug("Splitting '{existingBackupDirectory}' directory into user and machine scoped components.", existingBackupDirectory);

        // Copy over BackUp contents to the initialized scoped folders.
        // incompatible scopes are removed to skip restore of incompatible scopes.
        var guid = Guid.NewGuid().ToString("B").ToUpperInvariant();
        var machineBackup = Path.Combine(machineBackUpFolder, guid);
        fileSystemWrapper.CopyDirectory(existingBackupDirectory, machineBackup);
        ConvertToScopedOnlyLgpoFolder(machineBackup, false);

        guid = Guid.NewGuid().ToString("B").ToUpperInvariant();
        var userBackup = Path.Combine(userBackUpFolder, guid);
        fileSystemWrapper.CopyDirectory(existingBackupDirectory, userBackup);
        ConvertToScopedOnlyLgpoFolder(userBackup, true);
    }
}
