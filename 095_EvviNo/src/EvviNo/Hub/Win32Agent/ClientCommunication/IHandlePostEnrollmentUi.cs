namespace EvviNo.Hub.Win32Agent.ClientCommunication
{
    using System.Threading.Tasks;

    /// <summary>
    /// Talks to the Hub user interface after enrollment: prompts that wait for the user's reply
    /// and events that need none.
    /// </summary>
    public interface IHandlePostEnrollmentUi
    {
        Task<HubApi.Enrollment.EnrollmentResponse> GetCheckoutUserResponseAsync(HubApi.Enrollment.EnrollmentRequest enrollmentRequest);

        Task PublishEventAsync(string message);

        Task PublishEventAsync<T>(string message, T request);

        Task<HubApi.Enrollment.EnrollmentResponse> SendMessageAsync(string message, HubApi.Enrollment.EnrollmentRequest request);

        Task<TResponse> SendMessageAsync<TRequest, TResponse>(string message, TRequest request);
    }
}
