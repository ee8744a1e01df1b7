using System.Text.RegularExpressions;

namespace EvviNo.Hub.Sdk.ClientPlatform.Api
{
    /// <summary>
    /// A client's registration for a message (its subscription).
    /// </summary>
    public partial class RegistrationItem : IRegistrationItem
    {
        /// <summary>
        /// Characters that make a name a pattern: '*' stands for any run of characters, '?' for one.
        /// </summary>
        public static readonly char[] WildCards = { '*', '?' };

        /// <summary>
        /// Registration from a subscription.
        /// </summary>
        public RegistrationItem(Subscription subscription)
        {
            Data = subscription;
        }

        /// <inheritdoc />
        public string Id => Data.Id;

        /// <inheritdoc />
        public string Name => Data.Name;

        /// <inheritdoc />
        public NotifyType Notify => Data.Notify;

        /// <inheritdoc />
        public MessageType MsgType => Data.MsgType;

        /// <inheritdoc />
        public Subscription Data { get; }

        /// <inheritdoc />
        public DataConditionRecord Condition { get; set; }

        /// <inheritdoc />
        public bool RequiresAdminHandler
        {
            get => Data.RequiresAdminHandler;
            set => Data.RequiresAdminHandler = value;
        }

        /// <inheritdoc />
        public bool RequiresAdminPublisher
        {
            get => Data.RequiresAdminPublisher;
            set => Data.RequiresAdminPublisher = value;
        }

        /// <summary>
        /// Take the set fields of a renewed subscription.
        /// </summary>
        public void MergeFrom(Subscription subscription) => Data.MergeFrom(subscription);

        /// <inheritdoc />
        public bool NameMatches(string name)
        {
            if (name == null || Name == null)
                return false;
            if (Name.IndexOfAny(WildCards) < 0)
                return Name == name;
            var pattern = "^" + Regex.Escape(Name).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            return Regex.IsMatch(name, pattern, RegexOptions.Singleline);
        }
    }
}
