using VELVEREN.Win32.Agent.Entity;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Unified.Handlers
{
    public interface IMessageHandler
    {
        string GetCommandProcessorAckData(string deviceUid, string status, string cmid);

        ProcessCommandEntity GetCommandEntityFromResponseData(string response);

        Task<string> GetWebRequestAsync(string deviceudid, bool deviceModeCheckin = false);
    }
}
