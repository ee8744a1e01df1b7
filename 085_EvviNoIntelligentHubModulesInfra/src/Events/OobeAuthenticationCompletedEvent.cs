using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event is raised to communicate status of OOBE authentication, 
    /// depending on the error code being passed in the event.
    /// </summary>
    public class OobeAuthenticationCompletedEvent : ValueChangedMessage<AuthenticationRegistrationErrorCodes>
    {
        /// <summary>
        /// Initializes an instance of <see cref="OobeAuthenticationCompletedEvent"/>.
        /// </summary>
        /// <param name="value">Represents the "OOBE Authentication" validation error code.</param>
        public OobeAuthenticationCompletedEvent(AuthenticationRegistrationErrorCodes value) : base(value)
        {
        }
    }
}
