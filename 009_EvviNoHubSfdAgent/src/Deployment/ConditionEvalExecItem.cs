/*
 * Evaluates a list of rule strings against a property table, with the rule source chosen by
 * ExecutionRecord.Argument: 0 uses the manifest's requirements, 1 its condition-based detect
 * method, and 2 one dependency's condition. InitializeAsync resets and fills the shared rules and
 * properties fields. It also fetches the user service, which must happen before ExecuteAsync walks
 * the rules and stops at the first failed or false one. The outcome goes to ExStatus and, when
 * IsDetection is set, to an IsInstalled value in the user's state record. RollbackAsync re-runs
 * the whole evaluation after the base rollback.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Schemas;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.Utils;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class ConditionEvalExecItem : ExecutionItem, IDetectExecutionPlanItem
    {
        /// <summary>
        /// Maps property names to functions that produce their values when called. It combines
        /// system properties, manifest property evaluators and one entry per dependency, and is
        /// rebuilt on every run.
        /// </summary>
        private IDictionary<string, Func<object>> properties;
        /// <summary>
        /// Stays null when there is nothing to evaluate, which ExecuteAsync treats as a pass.
        /// </summary>
        private IEnumerable<string> rules;
        /// <summary>
        /// Obtained in InitializeAsync and used later for the deployment user's SID and access
        /// token, so it is only valid after initialization succeeds.
        /// </summary>
        private ITargetUser userService;

        public ConditionEvalExecItem(IExecutionPlan executionPlan, ExecutionRecord executionRecord)
          : base(executionPlan, executionRecord)
        {
        }

        /// <summary>
        /// When true, each outcome is also written as IsInstalled through UpdateIsInstalled.
        /// </summary>
        public bool IsDetection { get; set; }

        public IDeploymentObjectCache DeploymentObjectCache { get; set; }

        public IStateStore StateStore { get; set; }

        public IAccessControl AccessControl { get; set; }

        public IAppDataFolder AppDataFolder { get; set; }

        public ISys Sys { get; set; }

        public IAdvApi32 AdvApi32Wrapper { get; set; }

        public IRuleEvaluator RuleEvaluator { get; set; }

        public override async Task<(uint, uint, bool)> ExecuteAsync(
          CancellationToken cancellationToken)
        {
            try
            {
                var isReqirementEvaluation = false;
                var deploymentState = ExecutionRecord.GetState();
                // Every branch sets the same Eligibility reason code. Only Argument 0 sets the
                // flag that later picks a specific failure category.
                if (ExecutionRecord.Argument == 0U)
                {
                    isReqirementEvaluation = true;
                    ExStatus.ReasonCode = ExReasonCode.Eligibility;
                }
                else if (deploymentState == DeploymentState.ExecDeployment)
                {
                    ExStatus.ReasonCode = ExReasonCode.Eligibility;
                }
                else
                {
                    ExStatus.ReasonCode = ExReasonCode.Eligibility;
                }
                // An initialization failure records IsInstalled as false and returns a non-zero
                // first value with a false third value.
                if (!await InitializeAsync().ConfigureAwait(false))
                {
                    UpdateIsInstalled(false);
                    ExStatus.Description = $"<{deploymentState}> Failed to initialize objects required for evaluation";
                    ExStatus.SealTimestamp();
                    return (2147500037U, 0U, false);
                }
                // Rules are null when a dependency has no condition, when the requirements list is
                // null, or when Argument is outside 0–2. The first value turns non-zero only if
                // writing IsInstalled fails.
                if (rules == null)
                {
                    ExStatus.Description = $"<{deploymentState}> No rules provided to evaluate";
                    ExStatus.SealTimestamp();
                    return UpdateIsInstalled(true) ? (0U, 0U, true) : (2147500037U, 0U, true);
                }
                // A failure is only logged. The SID may then be null, and the trace lines below
                // print null for it.
                if (!userService.GetDeploymentUser(false, out var sid))
                {
                    Logger.TraceSource.Error("GetDeploymentUser failed.");
                }
                foreach (var rule in rules)
                {
                    // A false return means the rule could not be evaluated, which differs from a
                    // rule that evaluated to false in `result`.
                    if (!RuleEvaluator.EvaluateRule(rule, properties, out var result))
                    {
                        Logger.TraceSource.Error("EvaluateRule(" + rule + ") failed.");
                        ExecutionLogger?.Log(0, "EvaluateRule(" + rule + ") Failed");
                        ExStatus.Description = $"<{deploymentState}> Failed to evaluate rule {rule}";
                        ExStatus.SealTimestamp();
                        UpdateIsInstalled(false);
                        return (2147500037U, 0U, false);
                    }
                    Logger.TraceSource.TraceInformation(string.Format("{0} TargetSID: {1} Rule: {2}, Result: {3}", ExecutionRecord.ManifestId, sid != null ? sid.Value : null, rule, result));
                    ExecutionLogger?.Log(0, string.Format("Evaluate({0}) {1}. {2} TargetSID: {3}", rule, result ? "SUCCESS" : "FAILURE", ExecutionRecord.ManifestId, sid != null ? sid.Value : null));
                    // The first false rule ends the run. Example: with rules A, B, C and B false,
                    // C is never evaluated.
                    if (!result)
                    {
                        if (isReqirementEvaluation)
                        {
                            // The category comes from substring matches tested in this order, and
                            // the first match wins. Example: a rule containing both "Property" and
                            // "PhysicalMemory" is reported as EligibilityContingency.
                            if (rule.Contains("Property"))
                            {
                                ExStatus.ReasonCode = ExReasonCode.EligibilityContingency;
                                ExStatus.Description = $"<{deploymentState}> Contingency evaluated to false";
                            }
                            else if (rule.Contains("DevicePowerLevel"))
                            {
                                ExStatus.ReasonCode = ExReasonCode.EligibilityBattery;
                                ExStatus.Description = $"<{deploymentState}> BATTRY <{rule}> evaluated to false";
                            }
                            else if (rule.Contains("PhysicalMemory") || rule.Contains("AvailPhysMem"))
                            {
                                ExStatus.ReasonCode = ExReasonCode.EligibilityRam;
                                ExStatus.Description = $"<{deploymentState}> RAM <{rule}> evaluated to false";
                            }
                            else if (rule.Contains("SystemDriveFreeDiskSpace"))
                            {
                                ExStatus.ReasonCode = ExReasonCode.EligibilityDisk;
                                ExStatus.Description = $"<{deploymentState}> DISK <{rule}> evaluated to false";
                            }
                            else
                            {
                                ExStatus.ReasonCode = ExReasonCode.Eligibility;
                                ExStatus.Description = $"<{deploymentState}> Eligibility <{rule}> evaluated to false";
                            }
                            ExStatus.SealTimestamp();
                        }
                        else
                        {
                            ExStatus.Description = $"<{deploymentState}> Criteria evaluated to false";
                            ExStatus.SealTimestamp();
                        }
                        // The third value is false either way. The first value turns non-zero only
                        // if writing IsInstalled fails.
                        return UpdateIsInstalled(false) ? (0U, 0U, false) : (2147500037U, 0U, false);
                    }
                }
                if (isReqirementEvaluation)
                {
                    ExStatus.Description = $"<{deploymentState}> Evaluation completed successfully";
                }
                else
                {
                    ExStatus.Description = $"<{deploymentState}> Criteria evaluated to true";
                }
                ExStatus.SealTimestamp();
                return UpdateIsInstalled(true) ? (0U, 0U, true) : (2147500037U, 0U, true);
            }
            catch (Exception ex)
            {
                // Any exception in evaluation records IsInstalled as false and returns a failure.
                Logger.TraceSource.Error(ex);
                UpdateIsInstalled(false);
                return (2147500037U, 0U, false);
            }
        }

        public override async Task RollbackAsync()
        {
            // After the base rollback, evaluation runs again and its tuple is discarded. When
            // IsDetection is set, this rewrites IsInstalled from the fresh result.
            await base.RollbackAsync().SuppressContextFlow();
            await ExecuteAsync(CancellationToken.None).SuppressContextFlow();
        }

        /// <summary>
        /// Returns true without writing anything when IsDetection is false. Otherwise it resolves
        /// the deployment user's SID, opens that user's state record keyed by the manifest id
        /// string, and sets IsInstalled. It returns false if any step fails or throws.
        /// </summary>
        private bool UpdateIsInstalled(bool success)
        {
            // Declared outside the try so the finally block can dispose whatever record was
            // opened, even when SetValue fails or throws.
            IStateRecord record = null;
            if (IsDetection)
            {
                try
                {
                    if (GetDeploymentUser(out var sid) && StateStore.OpenRecord(sid.Value, ExecutionRecord.ManifestId.AsString(false), false, true, out record) && record.SetValue("IsInstalled", success))
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error(ex);
                }
                finally
                {
                    ((IDisposable)record)?.Dispose();
                }
                Logger.TraceSource.Error($"{ExecutionRecord.ManifestId} - Failed to write IsInstalled field to registry");
                return false;
            }
            return true;
        }

        private async Task<bool> InitializeAsync()
        {
            // Cleared first so that values from an earlier run, such as one made by RollbackAsync,
            // cannot leak into this one.
            properties = null;
            rules = null;
            if (!GetService(out userService))
            {
                Logger.TraceSource.Error("GetServiceOfITargetUser Failed!");
                return false;
            }
            if (!DeploymentObjectCache.GetDeploymentManifest(ExecutionRecord.ManifestId, out var deploymentManifest))
            {
                Logger.TraceSource.Error("GetDeploymentManifest Failed!");
                return false;
            }
            if (ExecutionRecord.Argument == 0U)
            {
                rules = deploymentManifest.Requirements;
            }
            else if (ExecutionRecord.Argument == 1U)
            {
                // A manifest whose detect method is not condition-based is reported to
                // ExecuteAsync as an initialization failure.
                if (!deploymentManifest.IsDetectionMethodCondition())
                {
                    return false;
                }
                if (!deploymentManifest.GetMethod(DeploymentManifestMethodID.detect, out _, out rules))
                {
                    Logger.TraceSource.Error($"GetMethod failed - {ExecutionRecord.ManifestId}");
                    return false;
                }
            }
            else if (ExecutionRecord.Argument == 2U)
            {
                // The dependency index stored on the execution record picks which dependency's
                // condition applies. A lookup failure leaves rules null.
                if (deploymentManifest.GetDependencyInfo(ExecutionRecord.GetDependencyIndex(), out var dependencyInfo))
                {
                    rules = dependencyInfo.Condition;
                }
                if (rules == null)
                {
                    // Returns without building properties, because no rules will be evaluated.
                    return true;
                }
            }
            // Reached for Argument 0, for Argument 1, for Argument 2 with a condition, and for any
            // other value, in which case rules stay null.
            if (!GetDeploymentManifestProperties(deploymentManifest, out properties))
            {
                Logger.TraceSource.Error($"GetDeploymentManifestProperties failed - {ExecutionRecord.ManifestId}");
                return false;
            }
            if (!await AddDependencyPropertiesAsync(deploymentManifest, properties).SuppressContextFlow())
            {
                Logger.TraceSource.Error($"AddDependencyPropertiesAsync failed - {ExecutionRecord.ManifestId}");
                return false;
            }
            return true;
        }

        private bool GetDeploymentManifestProperties(
          DeploymentManifest deploymentManifest,
          out IDictionary<string, Func<object>> properties)
        {
            if (!Sys.GetSystemProperties(out properties))
            {
                return false;
            }
            // True only on a 64-bit OS with an x64 manifest. Example: an x64 manifest on a 32-bit
            // OS gives false.
            var is64 = false;
            if (Environment.Is64BitOperatingSystem)
            {
                is64 = deploymentManifest.Identity.Architecture == DeploymentManifestIdentityArchitecture.x64;
            }
            if (!userService.GetAccessToken(out var accessTokenHandle))
            {
                Logger.TraceSource.Error("GetAccessToken failed.");
                return false;
            }
            // The user's access token and the architecture flag are passed to the evaluator. The
            // using declaration disposes it when this method returns.
            using var readonlyPropertyEvaluator = new ManifestPropertyEvaluator(accessTokenHandle, is64, Sys, AdvApi32Wrapper);
            if (!readonlyPropertyEvaluator.CopyPropertyEvaluators(deploymentManifest.Properties, properties))
            {
                return false;
            }
            return true;
        }

        private async Task<bool> AddDependencyPropertiesAsync(
          DeploymentManifest deploymentManifest,
          IDictionary<string, Func<object>> properties)
        {
            try
            {
                if (deploymentManifest.Dependencies != null)
                {
                    foreach (var item in deploymentManifest.Dependencies)
                    {
                        // Each dependency is evaluated fully now, one after another, rather than
                        // when its property is read.
                        var evaluator = new DeploymentEvaluator(ExecutionPlan, item.DeploymentManifestId.FromString(), DeploymentObjectCache);
                        var result = await evaluator.EvaluateAsync(CancellationToken.None).SuppressContextFlow();
                        var success = result.Item3;
                        // The captured bool makes the property return a fixed result. Any
                        // exception from evaluation or from Add is caught below and returns false.
                        properties.Add(item.Id, () => success);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }
    }
}
