using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to close the app when some sourceType app is opened,
    /// Needs to be closed when greenbox is enabled on windows.
    /// </summary>
    public class InvokeCloseAppEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="InvokeCloseAppEvent"/>
        /// </summary>
        public InvokeCloseAppEvent() : base(true)
        {
        }
    }
}
