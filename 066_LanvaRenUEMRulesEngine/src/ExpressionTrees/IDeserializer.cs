/*
 * Converts a context value of type T into string, double, DateTimeOffset, Guid, UemVersion, IpV4
 * or bool, or into arrays of them; the struct conversions return nullable values, item by item for
 * arrays.
 */
using System;
using LanvaRen.UEM.Primitives;
using LanvaRen.UEM.RulesEngine.Enums;

namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    public interface IDeserializer<in T>
    {
        string ToString(T a);
        string[] ToStringArray(T a);

        double? ToDouble(T a);
        double?[] ToDoubleArray(T a);

        DateTimeOffset? ToDateTimeOffset(T a);
        DateTimeOffset?[] ToDateTimeOffsetArray(T a);

        Guid? ToGuid(T a);
        Guid?[] ToGuidArray(T a);

        UemVersion ToUemVersion(T a);
        UemVersion[] ToUemVersionArray(T a);

        IpV4 ToIpV4(T a);
        IpV4[] ToIpV4Array(T a);

        bool? ToBool(T a);
        bool?[] ToBoolArray(T a);
    }
}
