/*
 * Reads and stores each user's last sensor execution time.
 */
namespace EvviNo.WUA.DeviceSensor.Business
{
    public interface IDeviceSensorPersistenceTimer
    {
        Task<DateTime?> GetLastExecutedTimeAsync(string userSid);
        Task<bool> SaveLastExecutedTimeAsync(DateTime time, string userSid);
    }
}
