/*
 * Configures Newtonsoft.Json for device state payloads. Property names become snake_case, and each
 * contract type gets the first matching converter from a fixed list, or else the default converter
 * lookup.
 */
using EvviNo.Hub.DeviceState;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class DeviceStateContractResolver : DefaultContractResolver
{
    private static readonly DeviceStateExpandoObjectConverter DeviceStateExpandoObjectConverter = new();

    /// <summary>
    /// Order matters because only the first match is used. Enums, DateTimeOffset, DateTime
    /// (nullable or not) and the two map types each get their own converter, and one expando
    /// converter instance is shared by all resolvers.
    /// </summary>
    private static readonly IReadOnlyList<(Func<Type, bool> TypeMatch, JsonConverter Converter)> ConverterList =
        new List<(Func<Type, bool> TypeMatch, JsonConverter Converter)>
        {
            (type => type.IsEnum, new DeviceStateEnumConverter()),
            (type => (Nullable.GetUnderlyingType(type) ?? type) == typeof(DateTimeOffset), new DeviceStateDateTimeOffsetJsonConverter()),
            (type => (Nullable.GetUnderlyingType(type) ?? type) == typeof(DateTime), new DeviceStateDateTimeJsonConverter()),

            (type => type == typeof(SafeNameValueMap<object>), DeviceStateExpandoObjectConverter),
            (type => type == typeof(SafeNameValueMap<DeviceSegmentEntity>),
                new DeviceStateSegmentMapConverter())
        };

    public DeviceStateContractResolver() : base()
    {
        NamingStrategy = new SnakeCaseNamingStrategy();
    }

    protected override JsonConverter ResolveContractConverter(Type objectType)
    {
        // When nothing matches, FirstOrDefault yields a default tuple whose Converter is null, so
        // the ?? falls through to the base lookup.
        return ConverterList.FirstOrDefault(t => t.TypeMatch(objectType)).Converter
               ?? base.ResolveContractConverter(objectType);
    }

    /// <summary>
    /// Uppercases the snake_case name, so DeviceModelName becomes DEVICE_MODEL_NAME.
    /// </summary>
    private sealed class UpperSnakeCaseNamingStrategy : SnakeCaseNamingStrategy
    {
        public override string GetPropertyName(string name, bool hasSpecifiedName)
            => base.GetPropertyName(name, hasSpecifiedName)?.ToUpperInvariant();
    }
}
