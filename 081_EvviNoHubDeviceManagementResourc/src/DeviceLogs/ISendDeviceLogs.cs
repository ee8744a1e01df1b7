/*
 * Contract for sending one device log sample, reporting success as a boolean.
 */
namespace EvviNo.Hub.DeviceManagementResources.DeviceLogs;

using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.DeviceLogsSample;


public interface ISendDeviceLogs
{
    Task<bool> SendDeviceLogsAsync(DeviceLogsSampleEntity logEntity);
}
