namespace EvviNo.Hub.DeviceManagementResources.Scripts.ScriptSample
{
    using System;
    using VELVEREN.Win32.Utilities.Batching;

    /// <summary>
    /// Batches the uuids of scripts whose samples changed, for one partial sample upload per interval.
    /// </summary>
    public interface IScriptSampleBatcher : IBatcher<Guid>
    {
    }
}
