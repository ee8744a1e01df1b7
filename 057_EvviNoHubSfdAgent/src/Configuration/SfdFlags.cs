using System;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Configuration
{
    using Common;

    public class SfdFlags : ISfdFlags
    {
        private readonly IStateStore stateStore;

        public SfdFlags(IStateStore stateStore)
        {
            this.stateStore = stateStore;
        }

        //
        // ISfdFlags
        //
        public bool HasFlag(string name) => stateStore.HasFlag(name);

        public bool GetFlag(string name, out DateTime createdTime) => stateStore.GetFlag(name, out createdTime);

        public bool SetFlag(string name, bool updateTime = false) => stateStore.SetFlag(name, updateTime);

        public bool SetFlag(string name, DateTime createdTime) => stateStore.SetFlag(name, createdTime);

        public bool ClearFlag(string name) => stateStore.ClearFlag(name);

        /// <summary>
        /// Check if a named flag exists and whether an optional timeout has expired. If a timeout has expired
        /// the caller may optionally ignore ("delete") the flag.
        /// </summary>
        /// <param name="name">Named flag to check</param>
        /// <param name="timeoutSeconds">Optional timeout in seconds to check. -1: do not check timeout (default)</param>
        /// <param name="deleteOnTimeout">True (default): delete flag if it has timed out; False: do not delete flag.</param>
        /// <returns>True if flag exists and has not timed out; False if flag has timed out or does not exist</returns>
        public bool CheckFlag(string name, int timeoutSeconds = -1, bool deleteOnTimeout = true) => stateStore.CheckFlag(name, timeoutSeconds, deleteOnTimeout);
    }
}
