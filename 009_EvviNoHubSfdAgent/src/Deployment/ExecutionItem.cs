using EvviNo.Hub.SfdAgent.Interop.Windows;
using System;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Base of the execution items: runs the item's work, keeps its result for GetAsyncStatus and
    /// tells the engine when it is done.
    /// </summary>
    public abstract class ExecutionItem : IExecutionItem, IServiceProvider
    {
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private uint status;
        private uint result;
        private bool success;

        protected ExecutionItem(IExecutionPlan executionPlan, ExecutionRecord executionRecord)
        {
            ExecutionPlan = executionPlan;
            ExecutionRecord = executionRecord;
            if (executionPlan != null && executionPlan.GetService(out IDeploymentLogger logger))
            {
                ExecutionLogger = logger;
            }
        }

        public IExecutionPlan ExecutionPlan { get; }

        public ExecutionRecord ExecutionRecord { get; }

        public ExExecStatus ExStatus { get; set; } = new ExExecStatus();

        protected IDeploymentLogger ExecutionLogger { get; }

        protected CancellationToken CancellationToken => cancellation.Token;

        public abstract Task<(uint, uint, bool)> ExecuteAsync(CancellationToken cancellationToken);

        public async Task<uint> ExecuteAsync(IExecutionCallback executionCallback)
        {
            try
            {
                (status, result, success) = await ExecuteAsync(cancellation.Token).SuppressContextFlow();
            }
            catch (OperationCanceledException)
            {
                (status, result, success) = (ErrorCodes.OperationAborted, 0U, false);
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                (status, result, success) = (0x80004005U, 0U, false);
            }

            executionCallback?.OnExecutionComplete(this);
            return status;
        }

        public uint GetAsyncStatus(out uint status, out bool success)
        {
            status = result;
            success = this.success;
            return this.status;
        }

        public virtual Task RollbackAsync() => Task.CompletedTask;

        public virtual bool ShouldRollBack() => true;

        public virtual void Cancel() => cancellation.Cancel();

        public bool GetService<T>(out T service) where T : class
        {
            service = null;
            return ExecutionPlan != null && ExecutionPlan.GetService(out service);
        }

        protected bool GetDeploymentUser(out SecurityIdentifier sid)
        {
            sid = null;
            return ExecutionPlan != null &&
                   ExecutionPlan.GetDeploymentUser(ExecutionRecord.ManifestId != ExecutionRecord.RootManifestId && !ExecutionRecord.RootManifestId.IsEmpty(), out sid);
        }

        public virtual void Dispose() => cancellation.Dispose();
    }
}
