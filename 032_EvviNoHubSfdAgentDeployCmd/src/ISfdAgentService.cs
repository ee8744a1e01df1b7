using System.Threading.Tasks;

namespace EvviNo.Hub.SfdAgent.DeployCmd
{
    /// <summary>
    /// Runs one DeployCmd command line and gives the program's exit code.
    /// </summary>
    public interface ISfdAgentService
    {
        Task<int> ExecuteAsync(string[] args);
    }
}
