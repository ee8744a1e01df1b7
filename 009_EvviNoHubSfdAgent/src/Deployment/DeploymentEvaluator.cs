/*
 * Runs one native evaluation of a deployment manifest through the execution plan. The manifest is
 * first looked up in the cache. Its detection method decides which execution id is run. The
 * execution's state code, post-execution result and change flag are handed straight back to the
 * caller.
 */
using System;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Schemas;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class DeploymentEvaluator
    {
        private readonly Guid dmId;
        private readonly IExecutionPlan executionPlan;
        private readonly IDeploymentObjectCache deploymentObjectCache;

        public DeploymentEvaluator(IExecutionPlan executionPlan, Guid dmId, IDeploymentObjectCache deploymentObjectCache)
        {
            this.deploymentObjectCache = deploymentObjectCache;
            this.executionPlan = executionPlan;
            this.dmId = dmId;
        }
        /// <summary>
        /// Returns the state code, the post-execution result and the change-detected flag. A
        /// manifest absent from the cache yields E_FAIL, 0 and false without running anything.
        /// </summary>
        public async Task<(uint, uint, bool)> EvaluateAsync(System.Threading.CancellationToken cancellationToken)
        {
            if (!this.deploymentObjectCache.GetDeploymentManifest(dmId, out DeploymentManifest dm))
            {
                // E_FAIL
                return (0x80004005u, 0, false);
            }

            var executionRecord = new ExecutionRecord() { ManifestId = dmId, Argument = (uint)EvaluationArgument.EvaluateNative };
            // Condition-based detection methods run the condition-evaluation execution; every
            // other manifest runs the detection execution.
            executionRecord.ExecutionId = dm.IsDetectionMethodCondition()
                ? ExecutionGuids.ConditionEvalExecution
                : ExecutionGuids.DetectionExecution;

            var (stateCode, postExecutionResult, changeDetected) = await this.executionPlan.GetExecution(executionRecord).ExecuteAsync(cancellationToken).SuppressContextFlow();

            return (stateCode, postExecutionResult, changeDetected);
        }
    }
}
