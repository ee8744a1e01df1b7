using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event representing the Conditional app requirement error visibility status.
    /// </summary>
    public class ConditionalAppInstallStatusVisibilityEvent : ValueChangedMessage<(bool isError, string error)>
    {
        /// <summary>
        /// Initializes an instance of <see cref="ConditionalAppInstallStatusVisibilityEvent"/>
        /// </summary>
        /// <param name="value">Conditional app requirement error visibility status parameters.</param>
        public ConditionalAppInstallStatusVisibilityEvent((bool isError, string error) value) : base(value)
        {
        }
    }
}
