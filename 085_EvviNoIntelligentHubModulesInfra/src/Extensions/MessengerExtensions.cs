/*
 * Registers a handler for a message type only when the recipient is not yet registered for it, so
 * repeated calls keep the first handler instead of registering twice.
 */
using Microsoft.Toolkit.Mvvm.Messaging;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions
{
    public static class MessengerExtensions
    {
        public static void TryRegister<TRecipient, TMessage>(this IMessenger messenger, TRecipient recipient, MessageHandler<TRecipient, TMessage> handler) where TRecipient : class where TMessage : class
        {
            if (!messenger.IsRegistered<TMessage>(recipient))
            {
                messenger.Register(recipient, handler);
            }
        }
    }
}
