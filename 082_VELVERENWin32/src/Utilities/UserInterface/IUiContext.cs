using System.Threading;

namespace VELVEREN.Win32.Utilities.UserInterface
{
    // ReSharper disable once InconsistentNaming
    public interface IUiContext
    {
        /// <summary>
        /// Waitable event object from hub UI application prior to actual communication pipes ready
        /// </summary>
        ManualResetEvent HubUiReadyEvent { get; }
    }
}
