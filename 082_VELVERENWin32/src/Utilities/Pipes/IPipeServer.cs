namespace VELVEREN.Win32.Utilities.Pipes
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using global::VELVEREN.Win32.Agent.Entity.Ipc;

    public interface IPipeServer
    {
        string PipeName { get; }

        bool UserProtectedData { get; set; }

        bool SingleMessage { get; set; }

        uint GetClientProcessId();

        /// <summary>
        /// This function return the executable path that is connected to current pipe
        /// This will helps to get the valid process executing on other side of Pipe
        /// </summary>
        string GetClientExecutablePath();

        Task StartAsync(string pipeName, ProcessContextEnum security, Func<IpcEntity, Task<IpcResponse>> onMessage, Action<string> onCancel, CancellationToken cancellation);
    }
}
