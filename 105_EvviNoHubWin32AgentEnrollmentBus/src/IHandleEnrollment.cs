namespace EvviNo.Hub.Win32Agent.Enrollment.Business
{
    using System.Threading.Tasks;

    /// <summary>
    /// Handles enrollment of Intelligent hub.
    /// </summary>
    public interface IHandleEnrollment
    {
        Task<EnrollmentType> GetEnrollmentTypeAsync();

        Task<bool> HandleFreshEnrollmentAsync(bool doPostProcessing = false);

        Task<bool> LaunchSilentEnrollmentResilienceAsync();
    }
}
