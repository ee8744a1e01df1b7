/*
 * Removes every device sensor; cancellation can be requested.
 */
namespace EvviNo.WUA.DeviceSensor.Business
{
    public interface IDeviceSensorWipeService
    {
        Task WipeAllDeviceSensorsAsync(CancellationToken cancellationToken = default);
    }
}
