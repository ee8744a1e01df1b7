namespace EvviNo.Hub.Sdk.ClientPlatform.Api
{
    public partial class RegistrationItem
    {
        /// <summary>
        /// Whether a message is for this registration: its name matches the registration's name (or
        /// pattern); with matchType, a request (a message that waits for its response) only matches a
        /// request registration and an event only an event registration; with matchCondition, the hash
        /// of the message's content must meet the registration's data condition, if it has one.
        /// </summary>
        public bool Matches(HubMessage message, bool matchType, bool matchCondition)
        {
            if (message == null || !NameMatches(message.Name))
                return false;

            if (matchType && (MsgType == MessageType.Request) != message.Wait)
                return false;

            if (!matchCondition || Condition == null || Condition.ValueCase == DataConditionRecord.ValueOneofCase.None)
                return true;

            var hash = Helpers.CreateHash(message.Content);
            return Condition.ValueCase == DataConditionRecord.ValueOneofCase.DataMatchHash
                ? hash == Condition.DataMatchHash
                : hash != Condition.DataNotMatchHash;
        }
    }
}
