using System;
using Microsoft.Extensions.Logging;

#region Manually Modified Code Gen Here

namespace EvviNo.Hub.Sdk.ClientPlatform.Api
{
    /// <summary>
    /// Database item
    /// </summary>
    public interface IRegistrationItem
    {
        /// <summary>
        /// Registration Identifier.
        /// </summary>
        string Id { get; }
        /// <summary>
        /// Notification Identifier.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Notification Type.
        /// </summary>
        NotifyType Notify { get; }
        /// <summary>
        /// Notification Message Type
        /// </summary>
        MessageType MsgType { get; }
        /// <summary>
        /// Filtering parameters
        /// </summary>
        Subscription Data { get; }
        /// <summary>
        /// Condition on data (defaults to none).
        /// </summary>
        DataConditionRecord Condition { get; set; }
        /// <summary>
        /// Requires a user who has [allow_handler_creation],
        /// or any User from the HOST.
        /// Attempting to register for a handler without
        /// this permission will result in an unauthorized error.
        /// Publishers do not need to add this unless
        /// guarding publishing of sensitive data.
        /// </summary>
        bool RequiresAdminHandler { get; set; }
        /// <summary>
        /// Requires a user who has [allow_publish_creation],
        /// or any User from the HOST.
        /// Attempting to register for a handler without
        /// this permission will result in an unauthorized error.
        /// Publishers do not need to add this unless
        /// guarding publishing of sensitive data.
        /// </summary>
        bool RequiresAdminPublisher { get; set; }

        /// <summary>
        /// Check to see if this entry matches the name.
        /// </summary>
        /// <param name="name">Name to check.</param>
        /// <returns>True if the entry name matches.</returns>
        bool NameMatches(string name);
    }
}
#endregion
