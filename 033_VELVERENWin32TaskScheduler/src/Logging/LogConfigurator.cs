/*
 * Lazily yields the log routing map: each entry, built by Log.CreateEntry, groups one or more
 * source names under a single log name with a retention type, and every entry here uses the
 * default retention.
 */
namespace VELVEREN.Win32.TaskScheduler.Logging
{
    using System.Collections.Generic;
    using EvviNo.Hub.Logging;

    public static class LogConfigurator
    {
        public static IEnumerable<(string[], string, LogRetentionType)> GetMap()
        {
            yield return Log.CreateEntry(new string[] { "LanvaRen.UEM.WorkflowEngine", "EvviNo.Hub.Win32Agent.Workflow" }, "Workflow", LogRetentionType.Default);

            // Five source names under three different prefixes all feed the one DSM log.
            yield return Log.CreateEntry(new string[] { "EvteTo.Hub.Win32Agent.DSM", "EvteTo.Hub.DeviceManagementResources", "EvviNo.Hub.Win32Agent.DSM", "EvviNo.Hub.DeviceManagementResources", "LanvaRen.UEM.DesiredStateManagement"}, "DSM", LogRetentionType.Default);

            yield return Log.CreateEntry(new string[] { "EvviNo.Hub.Win32Agent.TimeWindow", "LanvaRen.UEM.TimeWindow" }, "TimeWindow", LogRetentionType.Default);

            yield return Log.CreateEntry(new string[] { "EvteTo.ET.DataCollectionPipeline" }, "ExtendedDeviceInventory", LogRetentionType.Default);

            yield return Log.CreateEntry(new string[] { "AW.Win32.BaselineGPO" }, "Baseline", LogRetentionType.Default);
        }
    }
}
