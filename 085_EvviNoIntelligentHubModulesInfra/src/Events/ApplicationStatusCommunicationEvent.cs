/*
 * Wraps one ApplicationInstallationStatus in a toolkit messenger message so a status change can
 * reach recipients registered for this type.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    public class ApplicationStatusCommunicationEvent : ValueChangedMessage<ApplicationInstallationStatus>
    {
        public ApplicationStatusCommunicationEvent(ApplicationInstallationStatus value) : base(value)
        {
        }
    }
}
