/*
 * Messenger message carrying one BackgroundProcessCommand, so a background-processing command can
 * be sent to recipients registered for this type.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    public class BackgroundProcessingCommandEvent : ValueChangedMessage<BackgroundProcessCommand>
    {
        public BackgroundProcessingCommandEvent(BackgroundProcessCommand value) : base(value)
        {
        }
    }
}
