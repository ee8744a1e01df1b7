using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Common.Error
{
    public static class HubErrorResponseExtensions
    {
        public static async Task<HubErrorResponse> SetLocation(this Task<HubErrorResponse> errorTask, string location)
        {
            var error = await errorTask.ConfigureAwait(false);
            error.Location = location;
            return error;
        }
    }
}
