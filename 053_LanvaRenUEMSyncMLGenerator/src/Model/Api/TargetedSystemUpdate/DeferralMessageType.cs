namespace LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate
{
    public enum DeferralMessageType
    {
        /// <summary>
        /// Zero value, used when no message type is set.
        /// </summary>
        UNKNOWN,
        /// <summary>
        /// UEM supported message
        /// </summary>
        DEFAULT,

        /// <summary>
        /// User input message
        /// </summary>
        CUSTOM
    }
}
