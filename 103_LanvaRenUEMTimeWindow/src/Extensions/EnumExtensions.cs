using System.Reflection;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.TimeWindow.Extensions;

/// <summary>
/// Enum-to-string conversions that follow the wire names in EnumMember attributes.
/// </summary>
public static class EnumExtensions
{
    /// <summary>
    /// Retrieves the enum member name, respects the EnumMember attribute.
    /// </summary>
    public static string GetEnumMemberName<TEnum>(this TEnum value) where TEnum : struct, IConvertible
    {
        if (!typeof(TEnum).IsEnum)
        {
            throw new ArgumentException("Argument must be an enumeration", nameof(value));
        }

        var typeInfo = typeof(TEnum);
        var name = Enum.GetName(typeInfo, value);
        
        // Members without EnumMember fall back to their C# name. Enum.GetName returns null for a
        // value that is not a defined member.
        return typeInfo.GetField(name!, BindingFlags.Public | BindingFlags.Static)?
            .GetCustomAttribute<EnumMemberAttribute>()?.Value ?? name!;
    }

    /// <summary>
    /// Converts member name to enum type , respects the EnumMember attribute.
    /// </summary>
    public static T GetEnumMember<T>(this string memberName, T defaultValue = default) where T : struct, IConvertible
    {
        // Empty or whitespace input throws instead of returning defaultValue.
        if (string.IsNullOrWhiteSpace(memberName))
        {
            throw new ArgumentNullException(nameof(memberName));
        }

        // Matching ignores case and uses the EnumMember value, or the C# name of a member without one. When
        // nothing matches, defaultValue is returned.
        var fields = typeof(T).GetFields(
            BindingFlags.Public | BindingFlags.Static);

        // ReSharper disable once HeapView.BoxingAllocation
        return (T?) fields
            .Where(f => (f.GetCustomAttribute<EnumMemberAttribute>()?.Value ?? f.Name)
                .Equals(memberName, StringComparison.OrdinalIgnoreCase))
            .Select(f => Enum.Parse(typeof(T), f.Name))
            .FirstOrDefault() ?? defaultValue;
    }
}
