namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Enums
{
    /// <summary>
    /// This enum is used to define the message types that are permitted in the Tunnel Detailed Logging feature.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Message with a simple text message.
        /// </summary>
        Text = 0,

        /// <summary>
        /// Message with a simple text message and a link to the page containing additional details.
        /// </summary>
        Link = 1
    }
}
