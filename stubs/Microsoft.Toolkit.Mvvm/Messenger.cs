// Stand-in for the Microsoft.Toolkit.Mvvm package, which the registry does not serve: the messenger
// types and calls the Hub parts use under the old namespace, handing on to CommunityToolkit.Mvvm.
using System;
using CT = CommunityToolkit.Mvvm.Messaging;

namespace Microsoft.Toolkit.Mvvm.Messaging
{
    public delegate void MessageHandler<in TRecipient, in TMessage>(TRecipient recipient, TMessage message)
        where TRecipient : class
        where TMessage : class;

    public interface IMessenger : CT.IMessenger
    {
    }

    /// <summary>The messenger the app registers for <see cref="IMessenger"/>: recipients are held weakly.</summary>
    public sealed class WeakReferenceMessenger : IMessenger
    {
        private readonly CT.WeakReferenceMessenger messenger;

        public WeakReferenceMessenger()
            : this(new CT.WeakReferenceMessenger())
        {
        }

        private WeakReferenceMessenger(CT.WeakReferenceMessenger messenger)
        {
            this.messenger = messenger;
        }

        public static WeakReferenceMessenger Default { get; } = new WeakReferenceMessenger(CT.WeakReferenceMessenger.Default);

        public bool IsRegistered<TMessage, TToken>(object recipient, TToken token)
            where TMessage : class
            where TToken : IEquatable<TToken>
            => messenger.IsRegistered<TMessage, TToken>(recipient, token);

        public void Register<TRecipient, TMessage, TToken>(TRecipient recipient, TToken token, CT.MessageHandler<TRecipient, TMessage> handler)
            where TRecipient : class
            where TMessage : class
            where TToken : IEquatable<TToken>
            => messenger.Register(recipient, token, handler);

        public void UnregisterAll(object recipient) => messenger.UnregisterAll(recipient);

        public void UnregisterAll<TToken>(object recipient, TToken token)
            where TToken : IEquatable<TToken>
            => messenger.UnregisterAll(recipient, token);

        public void Unregister<TMessage, TToken>(object recipient, TToken token)
            where TMessage : class
            where TToken : IEquatable<TToken>
            => messenger.Unregister<TMessage, TToken>(recipient, token);

        public TMessage Send<TMessage, TToken>(TMessage message, TToken token)
            where TMessage : class
            where TToken : IEquatable<TToken>
            => messenger.Send(message, token);

        public void Cleanup() => messenger.Cleanup();

        public void Reset() => messenger.Reset();
    }

    /// <summary>The token-less calls (Send, Register, Unregister, IsRegistered) the Hub parts make.</summary>
    public static class IMessengerExtensions
    {
        public static bool IsRegistered<TMessage>(this IMessenger messenger, object recipient)
            where TMessage : class
            => CT.IMessengerExtensions.IsRegistered<TMessage>(messenger, recipient);

        public static void Register<TRecipient, TMessage>(this IMessenger messenger, TRecipient recipient, MessageHandler<TRecipient, TMessage> handler)
            where TRecipient : class
            where TMessage : class
            => CT.IMessengerExtensions.Register<TRecipient, TMessage>(messenger, recipient, (r, m) => handler(r, m));

        public static void Unregister<TMessage>(this IMessenger messenger, object recipient)
            where TMessage : class
            => CT.IMessengerExtensions.Unregister<TMessage>(messenger, recipient);

        public static TMessage Send<TMessage>(this IMessenger messenger, TMessage message)
            where TMessage : class
            => CT.IMessengerExtensions.Send(messenger, message);
    }
}

namespace Microsoft.Toolkit.Mvvm.Messaging.Messages
{
    public class ValueChangedMessage<T> : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<T>
    {
        public ValueChangedMessage(T value)
            : base(value)
        {
        }
    }

    public class RequestMessage<T> : CommunityToolkit.Mvvm.Messaging.Messages.RequestMessage<T>
    {
    }
}
