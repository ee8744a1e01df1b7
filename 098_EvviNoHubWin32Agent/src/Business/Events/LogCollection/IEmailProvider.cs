using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Business.Events.LogCollection
{
    public interface IEmailProvider
    {
        string ClientName { get; }

        long MaxAttachmentSizeBytes { get; }

        Task<bool> ValidateEmailConfigurationAsync();

        Task<bool> SendLogEmailAsync(string recipientEmail, string subject, string body, string logFilePath);
    }
}
