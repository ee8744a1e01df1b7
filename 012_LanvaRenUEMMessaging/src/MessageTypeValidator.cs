using System;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Extensions method to validate message type implementation.
    /// </summary>
    public static class MessageTypeValidator
    {
        /// <summary>
        /// Validates that the message type implements to either <see cref="IMessage"/> or <see cref="INonTenantMessage"/>.
        /// Throws an exception if the type implements <see cref="IMessageBase"/> directly.
        /// </summary>
        /// <typeparam name="TMessage">The type to validate.</typeparam>
        /// <exception cref="ArgumentException">Thrown when the type implements IMessageBase directly.</exception>
        public static void ValidateMessageType<TMessage>() where TMessage : IMessageBase
        {
            var messageType = typeof(TMessage);
            // Both checks are needed because a type may implement only the IMessageBase root,
            // which the generic constraint alone allows.
            var implementsIMessage = typeof(IMessage).IsAssignableFrom(messageType);
            var implementsINonTenantMessage = typeof(INonTenantMessage).IsAssignableFrom(messageType);

            // A type implementing both IMessage and INonTenantMessage passes; only neither is
            // rejected.
            if (!implementsIMessage && !implementsINonTenantMessage)
            {
                throw new ArgumentException(
                    $"Type '{messageType.Name}' must implement either IMessage or INonTenantMessage. " +
                    "Direct implementation of IMessageBase is not supported.");
            }
        }
    }
}
