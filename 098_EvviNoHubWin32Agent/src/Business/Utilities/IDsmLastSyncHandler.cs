using System;

namespace EvviNo.Hub.Win32Agent.Business.Utilities
{
    public interface IDsmLastSyncHandler
    {
        void HandleDsmLastSync(DateTime lastSyncTime);
    }
}
