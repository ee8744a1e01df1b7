using System.Runtime.InteropServices;

namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    /// <summary>
    /// Hidden from COM even if the assembly itself is COM-visible.
    /// </summary>
    [ComVisible(false)]
    public class IpcResponse
    {
        public IpcResponse()
        {
        }

        public IpcResponse(bool isFailed, object response = null)
        {
            IsFailed = isFailed;
            Response = response;
        }

        /// <summary>
        /// Left false by the parameterless constructor; set back from the JSON an answer comes in.
        /// </summary>
        public bool IsFailed { get; set; }

        /// <summary>
        /// Separate from IsFailed, so a response can be cancelled without being marked failed.
        /// </summary>
        public bool IsCancelled { get; set; }

        public object Response { get; set; }
    }
}
