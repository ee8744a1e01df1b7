using System.Collections.Generic;
using Intel.Ccs.Collector.Models;

namespace Intel.Ccs.Collector.Utils;

/// <summary>
/// Comparer for Child objects, used to make the union operation
/// </summary>
public class ChildComparer : IEqualityComparer<Child>
{
    public bool Equals(Child x, Child y)
    {
        // Two children are equal when both Name and Class match with ordinal comparison; two nulls
        // compare equal.
        return string.Equals(x?.Name, y?.Name)
               && string.Equals(x?.Class, y?.Class);
    }

    public int GetHashCode(Child obj)
    {
        unchecked
        {
            // Null names or classes hash to 0, matching Equals, which treats two nulls as equal.
            // XOR gives the same hash when Name and Class are swapped; this is allowed but
            // collides more often.
            var nameHash = obj.Name?.GetHashCode() ?? 0;
            var classHash = obj.Class?.GetHashCode() ?? 0;
            return nameHash ^ classHash;
        }
    }
}
