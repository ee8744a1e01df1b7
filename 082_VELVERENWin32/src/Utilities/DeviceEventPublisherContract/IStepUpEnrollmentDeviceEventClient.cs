/*
 * Declares publishing a step-up enrollment outcome as a success flag plus a message.
 */
namespace VELVEREN.Win32.Utilities.DeviceEventPublisherContract
{
    using System.Threading.Tasks;

    public interface IStepUpEnrollmentDeviceEventClient
    {
        Task PublishStepUpEnrollmentAsync(bool succeeded, string message);
    }
}
