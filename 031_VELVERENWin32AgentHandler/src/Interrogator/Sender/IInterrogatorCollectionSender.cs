using LanvaRen.UEM.DeviceSampling.Models.V2;

using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Sender
{
    /// <summary>
    /// Sends the collected device status sample to the server.
    /// </summary>
    public interface IInterrogatorCollectionSender
    {
        /// <summary>
        /// Sends the response entity to the HUB.
        /// </summary>
        /// <param name="performDoubleWrite">Indicates whether to perform a double write of the sample to Jarvis and Helios</param>
        Task<bool> SendSampleAsync(InterrogatorCollection interrogatorCollection, bool performDoubleWrite);
    }
}
