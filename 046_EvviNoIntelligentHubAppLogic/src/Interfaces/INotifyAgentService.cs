/*
 * Declares an asynchronous start and a synchronous stop for a notify agent.
 */
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface INotifyAgentService
    {
        /// <summary>
        /// The changed check is off by default.
        /// </summary>
        Task Start(bool checkChanged = false);

        void Stop();
    }
}
