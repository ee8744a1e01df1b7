using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.Time
{
    public interface IHandleDateTime
    {
        /// <summary>
        /// To Validate DateTime From Forbidden Error
        /// </summary>
        bool ValidateForbiddenErrorFromDateTime(string dateTimeString);
        Task HandleForbiddenErrorAsync(string dateTimeString);
        Task ReSyncDeviceTimeAsync();
    }
}
