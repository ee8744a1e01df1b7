namespace EvviNo.Hub.Sdk.ClientPlatform.Api
{
    /// <summary>
    /// The content of a Hub message.
    /// </summary>
    public sealed partial class HubData
    {
        /// <summary>
        /// Replace the content with the value, wrapped as <see cref="Helpers.ToHubData"/> wraps it.
        /// </summary>
        /// <param name="value">New content.</param>
        public void Set(object value)
        {
            var data = value.ToHubData();
            if (ReferenceEquals(data, this))
                return;
            ClearValue();
            MergeFrom(data);
        }
    }
}
