/*
 * Lists update states that have no EnumMember values, so Newtonsoft.Json writes their C# names,
 * such as "PendingReboot".
 */
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    using JsonStringConverter = Newtonsoft.Json.Converters.StringEnumConverter;
    using JsonStringMemberConverter = JsonStringEnumMemberConverter<UpdateStatus>;

    [Newtonsoft.Json.JsonConverter(typeof(JsonStringConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringMemberConverter))]
    public enum UpdateStatus
    {
        /// <summary>
        /// Numbering starts at 1, so default 0 matches no member. Approved is 8.
        /// </summary>
        Unknown = 1,
        Installed,
        Installable,
        PendingReboot,
        Failed,
        Removed,
        PendingRemoval,
        Approved,
        /// <summary>
        /// Available jumps to 100, so Assigned is 101 and PendingInstall is 102.
        /// </summary>
        Available = 100,
        Assigned,
        PendingInstall
    }
}
