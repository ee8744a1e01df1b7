/*
 * Holds one manual-reset event, created unsignaled, for code to wait on and signal.
 */
using System.Threading;
using VELVEREN.Win32.Utilities.UserInterface;

namespace EvviNo.Hub.Win32Agent.Business.UserInterface
{
    public class UiContext : IUiContext
    {
        public ManualResetEvent HubUiReadyEvent { get; } = new ManualResetEvent(initialState: false);
    }
}
