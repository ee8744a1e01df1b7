namespace EvviNo.Hub.Win32Agent.Enrollment.Business.EnrollmentResilience
{
    using System;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity;

    /// <summary>
    /// Retries a failed silent enrollment on start-up, network changes and a Fibonacci timer.
    /// </summary>
    public interface IEnrollmentResilienceBusiness
    {
        Task SeedEnrollmentResilienceDeviceQueueActionAsync();

        Task<bool> CheckEnrollmentResilienceDeviceQueueActionExistsAsync();

        Task<int> GetCommandTriggerIntervalAsync();

        Task<DateTime?> GetCommandLastExecutionTimeAsync();

        void InsertEventToEventManager(EventType eventType);

        Task ProcessEnrollmentResilienceAsync(EventType eventType);
    }
}
