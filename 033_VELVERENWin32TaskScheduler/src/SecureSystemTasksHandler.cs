/*
 * Sets up a pipe-served task handler for the system process context. It hands the base class a
 * fixed pipe name and the System context, passes its constructor dependencies straight to the
 * base, and answers both request hooks with a completed task that holds a null response.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Pipes;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace VELVEREN.Win32.TaskScheduler
{
    public class SecureSystemTasksHandler : TasksHandlerBase<SecureSystemTasksHandler>, IIpcSecureMessageProvider, IMessageProvider<IpcEntity, IpcResponse>
    {
        public SecureSystemTasksHandler(IWin32TaskScheduler taskScheduler,
            IPipeServer pipeServer,
            IHelper helper,
            IIpcHelper ipcHelper,
            ILogger<SecureSystemTasksHandler> logger)
            : base(taskScheduler, pipeServer, helper, ipcHelper, logger)
        { }

        /// <summary>
        /// The pipe name is a constant string, so every instance of this handler reports the same
        /// name.
        /// </summary>
        public override string PipeName => "d53f5389-95e0-4ebf-ab09-a0d0228d227b";

        protected override ProcessContextEnum ProcessContext => ProcessContextEnum.System;

        /// <summary>
        /// Returns an already completed task holding null, without reading inputEntity.
        /// </summary>
        protected override Task<IpcResponse> ProcessRequestCommonAsync(IpcEntity inputEntity) => Task.FromResult<IpcResponse>(null);

        protected override Task<IpcResponse> ProcessRequestHookAsync(IpcEntity inputEntity) => Task.FromResult<IpcResponse>(null);
    }
}
