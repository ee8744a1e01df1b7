using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Base of the deployment and detection plans: a queue of execution records fed by the plan's state
    /// machine, the executed items kept for rollback, the plan state, and its services and callback.
    /// </summary>
    public abstract class ExecutionPlan : IExecutionPlan
    {
        private readonly IServiceProvider services;
        private readonly IExecutionPlanCallback callback;
        private readonly Queue<ExecutionRecord> pending = new Queue<ExecutionRecord>();
        private readonly Stack<IExecutionItem> executed = new Stack<IExecutionItem>();
        private readonly object sync = new object();
        private ExecutionPlanState state = ExecutionPlanState.Unstarted;
        private EventWaitHandle controlEvent;

        protected ExecutionPlan(Guid id, IServiceProvider services, IExecutionPlanCallback executionPlanCallback)
        {
            Id = id;
            this.services = services;
            callback = executionPlanCallback;
        }

        public Guid Id { get; private set; }

        public ExExecStatus ExStatus { get; set; } = new ExExecStatus();

        public IExecutionFactory ExecutionFactory { get; set; }

        public IExecutionPlanCallback GetCallback() => callback;

        public bool GetService<T>(out T service) where T : class
        {
            service = null;
            return services != null && services.GetService(out service);
        }

        public abstract IExecutionItem GetExecution(ExecutionRecord executionRecord);

        protected void EnqueueNextExecution(Guid executionId, Guid stateId, Guid manifestId, Guid rootManifestId, uint argument, uint context)
        {
            lock (sync)
            {
                pending.Enqueue(new ExecutionRecord
                {
                    ExecutionId = executionId,
                    StateId = stateId,
                    ManifestId = manifestId,
                    RootManifestId = rootManifestId,
                    Argument = argument,
                    Context = context,
                });
            }

            controlEvent?.Set();
        }

        public bool GetNextExecution(out IExecutionItem execution)
        {
            execution = null;
            ExecutionRecord record;
            lock (sync)
            {
                if (state != ExecutionPlanState.Running || pending.Count == 0)
                {
                    return false;
                }

                record = pending.Dequeue();
            }

            execution = GetExecution(record);
            return execution != null;
        }

        public bool GetNextRollbackExecution(out IExecutionItem execution)
        {
            lock (sync)
            {
                while (executed.Count > 0)
                {
                    execution = executed.Pop();
                    if (execution.ShouldRollBack())
                    {
                        return true;
                    }
                }
            }

            execution = null;
            return false;
        }

        public virtual Task OnBeforeExecutionAsync(IExecutionItem execution) => Task.CompletedTask;

        public virtual Task OnAfterExecutionAsync(IExecutionItem execution, bool allowRollback = true)
        {
            if (execution != null && allowRollback)
            {
                lock (sync)
                {
                    executed.Push(execution);
                }
            }

            return Task.CompletedTask;
        }

        public virtual void OnBeforeRollback(IExecutionItem execution)
        {
        }

        public virtual void OnAfterRollback(IExecutionItem execution)
        {
        }

        public abstract Task OnHubCacheAppUpdateAsync(IExecutionItem execution, string appId, bool isInstalled, SecurityIdentifier targetSid);

        public void SetControlEvent(EventWaitHandle eventHandle) => controlEvent = eventHandle;

        public bool GetDeploymentUser(bool isDependency, out SecurityIdentifier sid)
        {
            sid = null;
            return GetService(out ITargetUser userService) && userService.GetDeploymentUser(isDependency, out sid);
        }

        public virtual Task ResumeAsync()
        {
            SetState(ExecutionPlanState.Running);
            return Task.CompletedTask;
        }

        public void Suspend() => SetState(ExecutionPlanState.Suspended);

        public void Abort() => SetState(ExecutionPlanState.Aborted);

        protected void Complete() => SetState(ExecutionPlanState.Completed);

        protected void RaiseError(Guid dmId, bool isDependency, string reason)
        {
            Logger.TraceSource.Error($"{Id}: {dmId} {reason}");
            callback?.OnFatalError(this, dmId, isDependency, unchecked((int)0x80004005), reason);
        }

        private void SetState(ExecutionPlanState value)
        {
            lock (sync)
            {
                state = value;
            }

            controlEvent?.Set();
        }

        public ExecutionPlanState GetState()
        {
            lock (sync)
            {
                return state;
            }
        }

        public bool IsUnstarted() => GetState() == ExecutionPlanState.Unstarted;

        public bool IsRunning() => GetState() == ExecutionPlanState.Running;

        public bool IsCompleted() => !IsUnstarted() && !IsRunning();

        public bool IsSuspended() => GetState() == ExecutionPlanState.Suspended;

        public bool IsAborted() => GetState() == ExecutionPlanState.Aborted;

        public byte[] Serialize()
        {
            using (var stream = new MemoryStream())
            {
                return Serialize(stream) ? stream.ToArray() : null;
            }
        }

        public bool Deserialize(byte[] bytes)
        {
            if (bytes == null)
            {
                return false;
            }

            using (var stream = new MemoryStream(bytes))
            {
                return Deserialize(stream);
            }
        }

        protected virtual bool Serialize(Stream stream)
        {
            var writer = new BinaryWriter(stream);
            lock (sync)
            {
                writer.Write(Id.ToByteArray());
                writer.Write(pending.Count);
                foreach (var record in pending)
                {
                    record.Write(writer);
                }
            }

            writer.Flush();
            return true;
        }

        public virtual bool Deserialize(Stream stream)
        {
            var reader = new BinaryReader(stream);
            lock (sync)
            {
                Id = new Guid(reader.ReadBytes(16));
                pending.Clear();
                for (var count = reader.ReadInt32(); count > 0; --count)
                {
                    pending.Enqueue(ExecutionRecord.Read(reader));
                }
            }

            return true;
        }

        public virtual void Dispose()
        {
            lock (sync)
            {
                while (executed.Count > 0)
                {
                    executed.Pop().Dispose();
                }
            }
        }
    }
}
