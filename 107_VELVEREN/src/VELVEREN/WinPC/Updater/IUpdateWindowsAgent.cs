using System.Threading.Tasks;

namespace VELVEREN.WinPC.Updater
{
    /// <summary>
    /// Interface for Agent Update.
    /// </summary>
    public interface IUpdateWindowsAgent
    {
        /// <summary>
        /// Path for agent binary.
        /// </summary>
        string AgentBinaryPath { get; }

        /// <summary>
        /// Main Agent self update method
        /// </summary>
        Task UpdateAgentAsync(bool imageScenario);

        bool CopyMsiToUpdateFolder(string path);
    }
}
