/*
 * Holds two GUIDs, a sensor id and a version id, with no behaviour.
 */
using System;



namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    public class RunSensorParameters
    {
        public Guid SensorUUid { get; set; }
        public Guid VersionUUid { get; set; }
    }
}
