/*
 * Describes one user with a name, sync and login flags, and optional quota and usage amounts.
 * These values use System.Text.Json converters and no key renaming, so keys match the property
 * names.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.Extensions.Json;
using SystemTextJsonSerialization = System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "Wrapping entity class")]
    public class UserList
    {
        public string UserName { get; set; }

        /// <summary>
        /// Non-nullable, so an absent value reads as false.
        /// </summary>
        [SystemTextJsonSerialization.JsonConverter(typeof(BooleanConverter<bool>))]
        public bool HasDataToSync { get; set; }

        [SystemTextJsonSerialization.JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsLoggedIn { get; set; }

        /// <summary>
        /// Left out of System.Text.Json output when null, so a user without a quota has no
        /// DataQuota key.
        /// </summary>
        [SystemTextJsonSerialization.JsonIgnore(Condition = SystemTextJsonSerialization.JsonIgnoreCondition.WhenWritingNull), SystemTextJsonSerialization.JsonConverter(typeof(NumberConverter<long?>))]
        public long? DataQuota { get; set; }

        [SystemTextJsonSerialization.JsonIgnore(Condition = SystemTextJsonSerialization.JsonIgnoreCondition.WhenWritingNull), SystemTextJsonSerialization.JsonConverter(typeof(NumberConverter<long?>))]
        public long? DataUsed { get; set; }
    }
}
