/*
 * Contract for running one sensor version, identified by sensor UUID and version UUID, and
 * returning its step result.
 */
using EvviNo.Hub.DeviceManagementResources.Entities;
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.RunSensorProvider
{
    public interface IExecuteSensor
    {
        Task<SensorStepResult> ExecuteSensorAsync(Guid sensorUuid, Guid versionUuid);
    }
}
