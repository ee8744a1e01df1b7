namespace LanvaRen.UEM.Messaging {
    /// <summary>
    /// A topic having name.
    /// </summary>
    public interface ITopic {
        /// <summary>
        /// Gets topic name. Topic name is used for fetching configuration values.
        /// </summary>
        string TopicName { get; }
    }
}
