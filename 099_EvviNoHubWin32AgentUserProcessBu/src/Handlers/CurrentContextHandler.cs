using System;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.GenericHelper;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Tells in which context this process runs (CurrentContext): System, Admin or User.
    /// </summary>
    public class CurrentContextHandler : IIpcHandler
    {
        private readonly IHelper helper;

        public CurrentContextHandler(IHelper helper)
        {
            this.helper = helper;
        }

        public IpcResponse ProcessRequest(IpcEntity ipcEntity)
        {
            var context = helper.IsSystemContext ? ProcessContextEnum.System : helper.IsAdminUser ? ProcessContextEnum.Admin : ProcessContextEnum.User;
            return new IpcResponse { Response = context.ToString() };
        }
    }
}
