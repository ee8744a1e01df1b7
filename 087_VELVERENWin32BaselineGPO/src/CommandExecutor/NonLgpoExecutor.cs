/*
 * Fans backup, restore, apply and cleanup calls out to the ADMX, INF and CSV executors. Both
 * backup methods chain the executors with &&, so once one returns false the remaining ones are not
 * called. ApplyNonLgpo routes each metadata entry to one executor by file type, with session-based
 * gating. It throws on the first failed entry and returns true only when at least one entry was
 * newly applied.
 */
using VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.BaselineGPO.CommandExecutor;

public class NonLgpoExecutor : INonLgpoExecutor
{
    private readonly IAdmxCommandExecutor admxCommandExecutor;
    private readonly IInfCommandExecutor infCommandExecutor;
    private readonly ICsvCommandExecutor csvCommandExecutor;
    private readonly ILogger<NonLgpoExecutor> logger;

    /// <summary>
    /// Initialize a new instance of the <see cref="NonLgpoExecutor"/> class.
    /// </summary>
    /// <param name="admxExecutor">The command executor for ADMX processing <see cref="IAdmxCommandExecutor"/>.</param>
    /// <param name="infExecutor">The command executor for Inf processing <see cref="IInfCommandExecutor"/>.</param>
    /// <param name="csvExecutor">The command executor for CSV processing <see cref="ICsvCommandExecutor"/>.</param>
    /// <param name="logger">An instance of <see cref="ILogger{TCategoryName}"/>.</param>
    public NonLgpoExecutor(
        IAdmxCommandExecutor admxExecutor,
        IInfCommandExecutor infExecutor,
        ICsvCommandExecutor csvExecutor,
        ILogger<NonLgpoExecutor> logger)
    {
        admxCommandExecutor = admxExecutor;
        infCommandExecutor = infExecutor;
        csvCommandExecutor = csvExecutor;
        this.logger = logger;
    }

    /// <inheritdoc/>
    public bool BackupPolicies()
    {
        // Runs ADMX, then INF, then CSV; the first false result stops the chain and is returned.
        return admxCommandExecutor.BackupPolicies() && infCommandExecutor.BackupPolicies() && csvCommandExecutor.BackupPolicies();
    }

    /// <inheritdoc/>
    public void RestorePolicies(bool hasActiveUserSession, bool restoreOnlyUserPolicies)
    {
        admxCommandExecutor.RestorePolicies(hasActiveUserSession, restoreOnlyUserPolicies);
        // ADMX gets the user-only flag and handles it itself; INF and CSV are restored only when
        // machine policies are restored too.
        if (!restoreOnlyUserPolicies)
        {
            infCommandExecutor.RestorePolicies(hasActiveUserSession, restoreOnlyUserPolicies);
            csvCommandExecutor.RestorePolicies(hasActiveUserSession, restoreOnlyUserPolicies);
        }
    }

    /// <inheritdoc/>
    public bool CreateIntermediateBackUp(PayloadResult baseline)
    {
        // The order here is ADMX, CSV, then INF, unlike BackupPolicies; the first failure stops
        // the remaining backups.
        return admxCommandExecutor.CreateIntermediateBackUp(baseline) &&
            csvCommandExecutor.CreateIntermediateBackUp(baseline) &&
            infCommandExecutor.CreateIntermediateBackUp(baseline);
    }

    /// <inheritdoc/>
    public void RestoreIntermediateBackUp(PayloadResult baseline)
    {
        // All three intermediate backups are restored unconditionally, even if
        // CreateIntermediateBackUp stopped early for some of them.
        admxCommandExecutor.RestoreIntermediateBackUp(baseline);
        csvCommandExecutor.RestoreIntermediateBackUp(baseline);
        infCommandExecutor.RestoreIntermediateBackUp(baseline);
    }

    /// <inheritdoc/>
    public bool ApplyNonLgpo(PayloadResult baseline, bool isActiveUserSession, bool onlyApplyUserSession)
    {
        var policiesApplied = false;
        logger.LogDebug("Baseline uuid: {uuid} Applied Status: {BaselineAppliedStatus}, Reapply Status: {ReapplyStatus}",
            baseline.BaselineUuid,
            baseline.BaselineAppliedStatus,
            baseline.ReapplyStatus
        );

        foreach (var metadata in baseline.MetadataCollection)
        {
            // AlreadyApplied is the default, so skipped entries and unlisted file types count
            // neither as a failure nor as a success.
            var status = BaselineAppliedStatus.AlreadyApplied;
            switch (metadata.Type)
            {
                case GPOFileType.UEM:
                    // User-only registry entries (no machine policies) need an active session, and
                    // machine entries are skipped in user-only mode; for example,
                    // HasMachinePolicies true with onlyApplyUserSession true is skipped.
                    if (!metadata.HasMachinePolicies && !isActiveUserSession)
                    {
                        logger.LogDebug("Skipping apply of user based registry policies as there is no user session.");
                    }
                    else if (metadata.HasMachinePolicies && onlyApplyUserSession)
                    {
                        logger.LogDebug("Skipping apply of machine based registry policies as we are only applying user session.");
                    }
                    else
                    {
                        status = admxCommandExecutor.ApplyPolicies(baseline, metadata);
                    }
                    break;
                case GPOFileType.INF:
                    // Should applies only when no user session.
                    if (!onlyApplyUserSession)
                    {
                        status = infCommandExecutor.ApplyPolicies(baseline, metadata);
                    }
                    break;
                case GPOFileType.CSV:
                    // Should applies only when no user session.
                    if (!onlyApplyUserSession)
                    {
                        status = csvCommandExecutor.ApplyPolicies(baseline, metadata);
                    }
                    break;
            }

            // Entries applied earlier in this loop are not undone here; the exception ends
            // processing of the remaining metadata.
            if (status == BaselineAppliedStatus.FailedToApply)
            {
                logger.LogError("Failed to apply {metadata} policies of BaselineUuid: {baselineUuid}", metadata.Name, baseline.BaselineUuid);

                // Avoid logic around for dependent types, throw error when one fails.
                throw new InvalidOperationException($"Failed to apply {metadata.Name} policies of BaselineUuid: {baseline.BaselineUuid}");
            }

            // A single SuccessfullyApplied entry is enough for true; if every entry is skipped or
            // AlreadyApplied, the result is false.
            if (status == BaselineAppliedStatus.SuccessfullyApplied)
            {
                policiesApplied = true;
            }
        }

        if (policiesApplied)
        {
            logger.LogDebug("Policies has been applied - BaselineUuid: {Uuid}", baseline.BaselineUuid);
        }

        return policiesApplied;
    }

    /// <inheritdoc/>
    public async Task ClearFoldersAsync(BaselineRequest request)
    {
        logger.LogDebug("Cleans up all the folder");

        // Baselines with null metadata are skipped; a file type listed in several metadata entries
        // gets its cleanup run once per entry.
        foreach (var baseline in request.Baselines.Where(baseline => baseline.MetadataCollection != null))
        {
            foreach (var type in baseline.MetadataCollection.Select(metadata => metadata.Type))
            {
                logger.LogDebug("Cleans up {baselineType} policy folders", type);
                switch (type)
                {
                    case GPOFileType.UEM:
                        // Each cleanup is awaited before the next starts, so the cleanups run one
                        // at a time on the thread pool rather than in parallel.
                        await Task.Run(() => admxCommandExecutor.CleanUpFolders(baseline)).ConfigureAwait(false);
                        break;
                    case GPOFileType.INF:
                        await Task.Run(() => infCommandExecutor.CleanUpFolders(baseline)).ConfigureAwait(false);
                        break;
                    case GPOFileType.CSV:
                        await Task.Run(() => csvCommandExecutor.CleanUpFolders(baseline)).ConfigureAwait(false);
                        break;
                }
            }
        }
    }
}
