/*
 * Keeps a packed install count for a manifest, holding a reference count plus Permanent,
 * AssumeManaged, Required and HideNotifications flags, in a state-store record, and updates it for
 * one install or uninstall step. The parameterless ExecuteAsync decodes flags from the execution
 * record's Argument and calls the eight-flag overload, and RollbackAsync calls that same overload
 * with the action inverted and rollback forced on. The overload reads the record and saves the
 * untouched count as PreviousInstallCount. It then adjusts the count and flags in a local copy and
 * writes InstallCount once at the end. Dependencies keep their record under the system SID, while
 * a root app's record is kept per target SID. HandleDependencyAction keeps a
 * ReferencedDependencies string on the root manifest's record, so one root counts a dependency
 * only once.
 */
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Security;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// One execution step that evaluates and persists reference counting for a manifest. It returns
    /// a tuple whose first element is 0 on success or the generic failure HRESULT E_FAIL
    /// (0x80004005), whose second is always 0 here, and whose third tells whether the reference
    /// count changed.
    /// </summary>
    public class RefCountEvalExecItem : ExecutionItem
    {
        /// <summary>
        /// Prefix for log messages that concern a manifest other than the root, chosen into the
        /// local id.
        /// </summary>
        private const string DependencyLabel = "Dependency";
        /// <summary>
        /// Prefix for log messages that concern the root manifest itself.
        /// </summary>
        private const string AppLabel = "App";

        public RefCountEvalExecItem(
            IExecutionPlan executionPlan,
            ExecutionRecord executionRecord)
            : base(executionPlan, executionRecord)
        {
        }

        /// <summary>
        /// Used only for dependencies, to upgrade the dependency structure before the shared record
        /// is opened.
        /// </summary>
        public DeploymentManager DeploymentManager { get; set; }

        /// <summary>
        /// Must be set before ExecuteAsync or RollbackAsync runs, because every path after the SID
        /// lookup dereferences it.
        /// </summary>
        public IStateStore StateStore { get; set; }

        /// <summary>
        /// Decodes each behaviour flag from the record's Argument. A record counts as a dependency
        /// whenever its ManifestId differs from RootManifestId.
        /// </summary>
        public override Task<(uint, uint, bool)> ExecuteAsync(
            CancellationToken cancellationToken)
        {
            bool installAction = RefCountEvalArguments.IsInstallAction(ExecutionRecord.Argument);
            bool allowUserInstall = RefCountEvalArguments.AllowUserInstall(ExecutionRecord.Argument);
            bool hasDependencies = RefCountEvalArguments.HasDependencies(ExecutionRecord.Argument);
            bool isDependencyCountingAllowed = RefCountEvalArguments.AllowDependencyCounting(ExecutionRecord.Argument);
            bool isRequiredApp = RefCountEvalArguments.IsRequiredApp(ExecutionRecord.Argument);
            bool hideNotifications = RefCountEvalArguments.HideNotifications(ExecutionRecord.Argument);

            bool isDependency = ExecutionRecord.ManifestId != ExecutionRecord.RootManifestId;
            // On the forward path, rollback mode is switched on only for a dependency whose
            // arguments allow user install. Rollback mode skips saving PreviousInstallCount and
            // restores flags from it at the end instead.
            bool isRollback = isDependency && allowUserInstall;

            return ExecuteAsync(installAction, allowUserInstall, isRequiredApp, hideNotifications, isDependency, hasDependencies, isDependencyCountingAllowed, isRollback);
        }

        /// <summary>
        /// All mutations to installCount are local until the single SetValue near the end. Any
        /// early return therefore leaves InstallCount unchanged, although PreviousInstallCount may
        /// already have been rewritten.
        /// </summary>
        public async Task<(uint, uint, bool)> ExecuteAsync(
            bool installAction,
            bool allowUserInstall,
            bool isRequiredApp,
            bool hideNotifications,
            bool isDependency,
            bool hasDependencies,
            bool isDependencyCountingAllowed,
            bool isRollback)
        {
            string id = isDependency ? RefCountEvalExecItem.DependencyLabel : RefCountEvalExecItem.AppLabel;
            DeploymentState state = this.ExecutionRecord.GetState();
            
            this.ExStatus.ReasonCode = ExReasonCode.None;
            // Without a deployment SID, no record can be located, so the step fails before any
            // state is touched.
            if (!this.GetDeploymentUser(out var targetSid))
            {
                this.ExecutionLogger?.Log(0, "Failed to determine deployment sid.", "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 76);
                this.ExStatus.Description = string.Format("<{0}> Failed to determine deployment sid", state);
                this.ExStatus.SealTimestamp();
                return (0x80004005U, 0U, false);
            }
            // Task.Yield returns control to the caller here, so the caller receives a task before
            // the logging and state-store work below runs.
            await Task.Yield();
            this.ExecutionLogger?.Log(0, string.Format("{0}: {1} {2}, Dependency: {3}, Dependency Counting: {4}", this.ExecutionRecord.ManifestId, installAction ? "INSTALL" : "UNINSTALL", isRollback ? " (ROLLBACK)" : string.Empty, isDependency, isDependencyCountingAllowed), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 84);
            this.ExecutionLogger?.Log(0, string.Format("{0} - Target SID: {1}", this.ExecutionRecord.ManifestId, targetSid.Value), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 87);
            
            // This early read only decides the last flag passed when the app record is opened
            // below. A null SID or a missing record gives 0 here. The value is then overwritten
            // from the opened record.
            uint installCount = GetDeploymentInstallCount(targetSid, this.ExecutionRecord.ManifestId);
            
            IStateRecord record;
            if (isDependency)
            {
                // Dependency records live under the system SID, so one count is shared by every
                // user who deploys the same dependency.
                this.DeploymentManager.UpgradeDependencyStructure(this.ExecutionPlan, this.ExecutionRecord.ManifestId, targetSid);
                this.StateStore.OpenRecord(Sids.GetSystemSid(), this.ExecutionRecord.ManifestId.AsString(false), false, out record);
            }
            else
            {
                this.StateStore.OpenRecord(targetSid.Value, this.ExecutionRecord.ManifestId.AsString(false), false, installCount == 0U, out record);
            }
            
            // The opened record is required for everything below. Failing to open it returns
            // E_FAIL with no state written.
            if (record == null)
            {
                this.ExecutionLogger?.Log(0, "Failed to load deployment record", "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 130);
                this.ExStatus.Description = string.Format("<{0}> Failed to load deployment record", state);
                this.ExStatus.SealTimestamp();
                return (0x80004005U, 0U, false);
            }
            
            // Disposing the record at the end of this block covers every return path inside it,
            // including the write-failure return.
            using (IStateRecord stateRecord = record)
            {
                stateRecord.GetValue<uint>("InstallCount", out installCount);
                uint originalInstallCount = installCount;
                
                bool db_installed;
                // When no IsInstalled value is stored, the installed state is inferred from a
                // non-zero reference count.
                if (!stateRecord.GetValue<bool>("IsInstalled", out db_installed))
                {
                    db_installed = InstallCountFlags.GetReferenceCount(installCount) != 0U;
                }
                
                // A dependency never takes the user-install override. Clearing it here also steers
                // the AssumeManaged branches below. isRollback was already derived from the
                // original value.
                if (allowUserInstall && isDependency)
                {
                    allowUserInstall = false;
                }
                
                string originalStateSummary = string.Concat(
                    string.Format("Original State --> Installed: {0}, ", db_installed),
                    string.Format("RefCount: {0}, ", InstallCountFlags.GetReferenceCount(installCount)),
                    string.Format("UserInstalled: {0}, ", InstallCountFlags.IsPermanent(installCount)),
                    string.Format("OverrideUserInstall: {0}, ", allowUserInstall),
                    string.Format("AssumeManaged: {0}", InstallCountFlags.IsAssumeManaged(installCount)));
                
                this.ExecutionLogger?.Log(0, originalStateSummary, "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 163);
                
                // The unmodified count is saved before any change so that a later rollback can
                // restore the AssumeManaged, Permanent and Required bits from it. A rollback skips
                // this write so that the value saved by the forward step survives.
                if (!isRollback && !stateRecord.SetValue<uint>("PreviousInstallCount", installCount))
                {
                    this.ExecutionLogger?.Log(0, string.Format("Failed to write PreviousInstallCount ({0})", installCount), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 171);
                    this.ExStatus.Description = string.Format("<{0}> Failed to write PreviousInstallCount ({1})", state, installCount);
                    this.ExStatus.SealTimestamp();
                    return (0x80004005U, 0U, false);
                }
                
                // A forward install without the override drops any earlier assumption of
                // management.
                if (!allowUserInstall && installAction && !isRollback)
                {
                    InstallCountFlags.ClearAssumeManaged(ref installCount);
                }
                
                // Operator precedence makes this Permanent and (not installed, or zero references
                // and not rollback). On install, it drops the external-install mark when the app
                // is not installed, or when it has no references outside a rollback.
                if (installAction && InstallCountFlags.IsPermanent(installCount) && (!db_installed || InstallCountFlags.GetReferenceCount(installCount) == 0U && !isRollback))
                {
                    InstallCountFlags.ClearPermanent(ref installCount);
                }

                // Whether the root's record under the target SID holds any ReferencedDependencies
                // value at all. A failed open counts as false.
                bool hasDependency_SystemSid = this.HandleDependencyAction(targetSid.Value, DependencyAction.CheckAvailable);
                // Short-circuiting means the membership check runs only for a dependency whose
                // root already has a list.
                bool hasDependency_TargetSid = isDependency && hasDependency_SystemSid && this.HandleDependencyAction(targetSid.Value, DependencyAction.Check);
                
                if (installAction)
                {
                    // A root app that has no recorded list and no dependencies in its arguments
                    // gets its list reset to an empty string.
                    if (!isDependency && !hasDependency_SystemSid && !hasDependencies && !isRollback)
                    {
                        this.HandleDependencyAction(targetSid.Value, DependencyAction.RemoveAll);
                    }
                    
                    // The app is already present. A zero count means something outside this
                    // counting installed it, so it is marked Permanent.
                    if (db_installed && !isRollback)
                    {
                        this.ExecutionLogger?.Log(0, "Trying to install an already installed app", "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 220);
                        
                        if (InstallCountFlags.GetReferenceCount(installCount) == 0U)
                        {
                            InstallCountFlags.SetPermanent(ref installCount);
                        }
                        
                        // With the override, an externally installed app is taken over via
                        // AssumeManaged. Otherwise, the override is turned off for the rest of
                        // this run, which selects the plain log message at the end.
                        if (allowUserInstall && InstallCountFlags.IsPermanent(installCount) && db_installed)
                        {
                            this.ExecutionLogger?.Log(0, "Assuming management of user installed application", "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 231);
                            InstallCountFlags.SetAssumeManaged(ref installCount);
                        }
                        else
                        {
                            allowUserInstall = false;
                        }
                    }
                    
                    // Only logs the mismatch between the stored count and detection; the count is
                    // left as it is.
                    if (!db_installed && InstallCountFlags.GetReferenceCount(installCount) > 0U)
                    {
                        this.ExecutionLogger?.Log(0, string.Concat(id, " should already be installed but wasn't detected."), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 242);
                    }
                    
                    // Precedence groups this as (root and count 0) or (dependency and (not yet
                    // registered for this root, or count 0) and counting allowed). A root app
                    // therefore never rises above 1. For example, a dependency at 2 that is new to
                    // this root goes to 3, while a second install for the same root leaves it at
                    // 2.
                    if (!isDependency && InstallCountFlags.GetReferenceCount(installCount) == 0U || (isDependency && (!hasDependency_TargetSid || InstallCountFlags.GetReferenceCount(installCount) == 0U) && isDependencyCountingAllowed))
                    {
                        InstallCountFlags.IncrementReferenceCount(ref installCount);
                        
                        this.ExecutionLogger?.Log(0, string.Format("Incremented InstallCount to {0}.", InstallCountFlags.GetReferenceCount(installCount)), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 255);
                        Logger.TraceSource.Verbose(string.Format("{0}: Increment reference count to {1} - {2}", this.ExecutionRecord.ManifestId, InstallCountFlags.GetReferenceCount(installCount), installCount), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 258);
                    }
                    
                    // Registering the dependency under the root makes a repeated install for the
                    // same root skip the increment above.
                    if (isDependency && !hasDependency_TargetSid)
                    {
                        this.HandleDependencyAction(targetSid.Value, DependencyAction.Add);
                    }
                }
                else if (!isDependencyCountingAllowed)
                {
                    this.ExecutionLogger?.Log(0, "Skipping reference counting of duplicate uninstall.", "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 268);
                    
                    // The non-short-circuit & on two bools gives the same result as &&.
                    if (InstallCountFlags.GetReferenceCount(installCount) == 0U & db_installed && !isRollback)
                    {
                        InstallCountFlags.SetPermanent(ref installCount);
                    }
                }
                else
                {
                    // Same reset of the root's dependency list as on the install path.
                    if (!isDependency && !hasDependency_SystemSid && !hasDependencies && !isRollback)
                    {
                        this.HandleDependencyAction(targetSid.Value, DependencyAction.RemoveAll);
                    }
                    
                    // Uninstalling something installed with zero references marks it external.
                    // With the override, the count is raised to 1 and AssumeManaged is set, so the
                    // decrement below brings it back to 0. Trace: count 0, installed, override → 1
                    // → 0.
                    if (InstallCountFlags.GetReferenceCount(installCount) == 0U & db_installed && !isRollback)
                    {
                        this.ExecutionLogger?.Log(0, "Setting permanent flag on uninstall.", "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 284);
                        InstallCountFlags.SetPermanent(ref installCount);
                        
                        if (allowUserInstall)
                        {
                            InstallCountFlags.IncrementReferenceCount(ref installCount);
                            InstallCountFlags.SetAssumeManaged(ref installCount);
                            Logger.TraceSource.Verbose(string.Format("{0}: Increment reference count to {1} - {2}", this.ExecutionRecord.ManifestId, InstallCountFlags.GetReferenceCount(installCount), installCount), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 296);
                        }
                    }
                    
                    // At zero references, nothing is decremented, which keeps the count from
                    // wrapping below zero.
                    if (InstallCountFlags.GetReferenceCount(installCount) == 0U)
                    {
                        this.ExecutionLogger?.Log(0, string.Concat(id, " has already been removed."), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 302);
                    }
                    else
                    {
                        InstallCountFlags.DecrementRefrenceCount(ref installCount);
                        
                        this.ExecutionLogger?.Log(0, string.Format("Decrementing InstallCount to {0}.", InstallCountFlags.GetReferenceCount(installCount)), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 307);
                        Logger.TraceSource.Verbose(string.Format("{0}: Decrement reference count to {1} - {2}", this.ExecutionRecord.ManifestId, InstallCountFlags.GetReferenceCount(installCount), installCount), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 310);
                    }
                    
                    // Drops this dependency from the root's list so that a later install for the
                    // root counts it again.
                    if (isDependency && hasDependency_TargetSid)
                    {
                        this.HandleDependencyAction(targetSid.Value, DependencyAction.Remove);
                    }
                }
                
                // This block only logs how the Permanent mark affects the outcome. No state
                // changes here.
                if (InstallCountFlags.IsPermanent(installCount))
                {
                    if (allowUserInstall)
                    {
                        this.ExecutionLogger?.Log(0, string.Concat(id, " was installed externally, but is marked for Assume Management."), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 323);
                    }
                    else if (!installAction && InstallCountFlags.IsAssumeManaged(installCount))
                    {
                        // Comparing against the count read at the start tells whether this
                        // uninstall released a real reference or found it already at zero.
                        if (InstallCountFlags.GetReferenceCount(originalInstallCount) > 0U)
                        {
                            this.ExecutionLogger?.Log(0, string.Concat(id, " was installed externally, but is marked for Assume Management, so Proceeding with uninstall."), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 331);
                        }
                        else
                        {
                            this.ExecutionLogger?.Log(0, string.Concat(id, " was installed externally and is Assume Managed, but has already been removed."), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 337);
                        }
                    }
                    else
                    {
                        this.ExecutionLogger?.Log(0, string.Concat(id, " installed externally and will not be added/removed."), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 344);
                    }
                }
                
                bool change;
                
                // A rollback keeps the reference count computed above for the inverted action, but
                // copies the AssumeManaged, Permanent and Required bits back from the value saved
                // before the forward step.
                if (isRollback)
                {
                    stateRecord.GetValue<uint>("PreviousInstallCount", out uint previousInstallCount);
                    
                    if (InstallCountFlags.IsAssumeManaged(previousInstallCount))
                    {
                        InstallCountFlags.SetAssumeManaged(ref installCount);
                    }
                    else
                    {
                        InstallCountFlags.ClearAssumeManaged(ref installCount);
                    }
                    
                    if (InstallCountFlags.IsPermanent(previousInstallCount))
                    {
                        InstallCountFlags.SetPermanent(ref installCount);
                    }
                    else
                    {
                        InstallCountFlags.ClearPermanent(ref installCount);
                    }
                    
                    if (InstallCountFlags.IsRequired(previousInstallCount))
                    {
                        if (installAction)
                        {
                            InstallCountFlags.SetRequired(ref installCount);
                        }
                        else
                        {
                            InstallCountFlags.SetRequired(ref installCount);
                        }
                    }
                    else
                    {
                        InstallCountFlags.ClearRequired(ref installCount);
                    }
                }
                else
                {
                    // Outside a rollback, Required survives only an install of a required app, and
                    // any uninstall clears it. HideNotifications is refreshed only on install and
                    // is left untouched by an uninstall.
                    if (installAction && isRequiredApp)
                    {
                        InstallCountFlags.SetRequired(ref installCount);
                    }
                    else
                    {
                        InstallCountFlags.ClearRequired(ref installCount);
                    }
                    
                    if (installAction)
                    {
                        if (hideNotifications)
                        {
                            InstallCountFlags.SetHideNotifications(ref installCount);
                        }
                        else
                        {
                            InstallCountFlags.ClearHideNotifications(ref installCount);
                        }
                    }
                }
                
                string newStateSummary = string.Concat(
                    string.Format("New State --> RefCount: {0}, ", InstallCountFlags.GetReferenceCount(installCount)),
                    string.Format("UserInstalled: {0}, ", InstallCountFlags.IsPermanent(installCount)),
                    string.Format("OverrideUserInstall: {0}, ", allowUserInstall),
                    string.Format("AssumeManaged: {0}", InstallCountFlags.IsAssumeManaged(installCount)));
                
                this.ExecutionLogger?.Log(0, newStateSummary, "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 428);
                
                // This is the only write of InstallCount. On failure, E_FAIL is returned and the
                // stored count stays as it was, although PreviousInstallCount may already hold the
                // new snapshot.
                if (!stateRecord.SetValue<uint>("InstallCount", installCount))
                {
                    this.ExecutionLogger?.Log(0, string.Format("Failed to write InstallCount ({0})", installCount), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof(ExecuteAsync), 432);
                    this.ExStatus.Description = string.Format("<{0}> Failed to write InstallCount ({1})", state, installCount);
                    this.ExStatus.SealTimestamp();
                    return (0x80004005U, 0U, false);
                }
                
                // Only a move in the reference count is reported as a change. Flag-only updates,
                // such as setting Permanent or Required, report false.
                change = !(InstallCountFlags.GetReferenceCount(installCount) == InstallCountFlags.GetReferenceCount(originalInstallCount));
                this.ExStatus.Description = string.Format("<{0}> {1}", state, newStateSummary);
                this.ExStatus.SealTimestamp();
                return (0U, 0U, change);
            }
        }

        /// <summary>
        /// Re-derives the same argument flags and replays the step with the action inverted and
        /// rollback forced on. Unlike the forward path, allowUserInstall is passed through
        /// unchanged here, and the overload then clears it for dependencies.
        /// </summary>
        public override Task RollbackAsync()
        {
            bool installAction = RefCountEvalArguments.IsInstallAction(ExecutionRecord.Argument);
            bool allowUserInstall = RefCountEvalArguments.AllowUserInstall(ExecutionRecord.Argument);
            bool hasDependencies = RefCountEvalArguments.HasDependencies(ExecutionRecord.Argument);
            bool isDependencyCountingAllowed = RefCountEvalArguments.AllowDependencyCounting(ExecutionRecord.Argument);
            bool isRequiredApp = RefCountEvalArguments.IsRequiredApp(ExecutionRecord.Argument);
            bool hideNotifications = RefCountEvalArguments.HideNotifications(ExecutionRecord.Argument);

            bool isDependency = ExecutionRecord.ManifestId != ExecutionRecord.RootManifestId;

            return ExecuteAsync(!installAction, allowUserInstall, isRequiredApp, hideNotifications, isDependency, hasDependencies, isDependencyCountingAllowed, true);
        }

        /// <summary>
        /// Reads the raw packed InstallCount for the manifest under the target SID. A null SID or a
        /// failed open both yield 0.
        /// </summary>
        private uint GetDeploymentInstallCount(
            System.Security.Principal.SecurityIdentifier targetSid,
            Guid manifestId)
        {
            uint installCount;
            if (targetSid == null)
            {
                Logger.TraceSource.Error(string.Format("Argument NULL: {0}", targetSid), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof (GetDeploymentInstallCount), 477);
                installCount = 0U;
            }
            else if (this.StateStore.OpenRecord(targetSid.Value, manifestId.AsString(false), true, out IStateRecord record))
            {
                uint refCount;
                using (record)
                {
                    // The record is disposed when this using block ends, after its value has been
                    // copied out.
                    record.GetValue<uint>("InstallCount", out refCount);
                    installCount = refCount;
                }
            }
            else
                installCount = 0U;
            return installCount;
        }

        /// <summary>
        /// Works on the ReferencedDependencies text of the root manifest's record under the given
        /// SID. CheckAvailable returns whether that value could be read. Check returns whether this
        /// manifest's id appears in it. Add and Remove return true whether or not they changed
        /// anything. RemoveAll returns the write result. A failed open returns false for every
        /// action.
        /// </summary>
        private bool HandleDependencyAction(string targetSid, DependencyAction action)
        {
            if (!this.StateStore.OpenRecord(targetSid, this.ExecutionRecord.RootManifestId.AsString(false), false, out IStateRecord rootRecord))
            {
                this.ExecutionLogger?.Log(0, string.Format("Failed to load root deployment record {0} for targetSid {1}", this.ExecutionRecord.RootManifestId, targetSid), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof (HandleDependencyAction), 497);
                return false;
            }
            Logger.TraceSource.Information(string.Format("OpenDeploymentRecord context: {0}", this.ExecutionRecord.RootManifestId), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof (HandleDependencyAction), 501);
            using (rootRecord)
            {
                // The stored text is upper-cased before any search. Add and Remove write this
                // upper-cased form back.
                bool value = rootRecord.GetValue<string>("ReferencedDependencies", out var strValue);
                string upper = (strValue ?? string.Empty).ToUpper();
                switch (action)
                {
                    case DependencyAction.CheckAvailable:
                        return value;
                    case DependencyAction.Check:
                        // Membership uses a substring search on the concatenated text, not a split
                        // list.
                        if (!value || !upper.Contains(this.ExecutionRecord.ManifestId.AsString(false)))
                        {
                            this.ExecutionLogger?.Log(0, "Registered dependency not found: " + this.ExecutionRecord.ManifestId.AsString(false), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof (HandleDependencyAction), 521);
                            return false;
                        }
                        this.ExecutionLogger?.Log(0, string.Format("Registered dependency found: {0} ", this.ExecutionRecord.ManifestId), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof (HandleDependencyAction), 527);
                        break;
                    case DependencyAction.Add:
                        if (!value || !upper.Contains(this.ExecutionRecord.ManifestId.AsString(false)))
                        {
                            // Ids are appended with no separator. For example, a list holding one
                            // id becomes that id immediately followed by this manifest's id.
                            upper = !value ? this.ExecutionRecord.ManifestId.AsString(false) : upper + this.ExecutionRecord.ManifestId.AsString(false);
                            rootRecord.SetValue<string>("ReferencedDependencies", upper);
                            this.ExecutionLogger?.Log(0, string.Format("Added registered dependency: {0}", this.ExecutionRecord.ManifestId), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof (HandleDependencyAction), 548);
                            break;
                        }
                        break;
                    case DependencyAction.Remove:
                        if (value && upper.Contains(this.ExecutionRecord.ManifestId.AsString(false)))
                        {
                            // Replace removes every occurrence of the id from the text, not just
                            // the first one.
                            upper = upper.Replace(this.ExecutionRecord.ManifestId.AsString(false), string.Empty);
                            rootRecord.SetValue<string>("ReferencedDependencies", upper);
                            this.ExecutionLogger?.Log(0, string.Format("Removed registered dependency: {0}", this.ExecutionRecord.ManifestId), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof (HandleDependencyAction), 565);
                            break;
                        }
                        break;
                    case DependencyAction.RemoveAll:
                        this.ExecutionLogger?.Log(0, "Reset registered dependencies.", "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof (HandleDependencyAction), 576);
                        // Writes an empty string instead of deleting the value.
                        return rootRecord.SetValue<string>("ReferencedDependencies", string.Empty);
                    default:
                        Logger.TraceSource.Error(string.Format("Unrecognized action: {0}", action), "E:\\gh\\_work\\sfd-windows\\sfd-windows\\EvviNo.Hub.SfdAgent\\Deployment\\Runtime\\ExecutionItems\\RefCountEvalExecItem.cs", nameof (HandleDependencyAction), 581);
                        return false;
                }
            }
            // Reached after a successful Check and after both Add and Remove, whether or not they
            // wrote anything.
            return true;
        }
    }
}
