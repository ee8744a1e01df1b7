/*
 * Comparison operators; Unknown is zero, so an unset value is Unknown, not Any.
 */
namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    public enum LogicalOperator
    {
        Unknown,
        Any,
        EqualTo,
        GreaterThan,
        LessThan,
        NotEqualTo,
        GreaterThanOrEqualTo,
        LessThanOrEqualTo
    }
}
