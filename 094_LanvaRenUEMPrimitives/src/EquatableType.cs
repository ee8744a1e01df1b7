/*
 * Base for value wrappers that are compared only for equality. Subclasses supply EqualsTo and
 * ToHashCode, and ==, !=, Equals, GetHashCode, In and NotIn all resolve to them. There are no
 * ordering operators, unlike ComparableType.
 */
using System.Collections;

namespace LanvaRen.UEM.Primitives
{
    public abstract class EquatableType : IInOperators<EquatableType>
    {
        protected abstract bool EqualsTo(object obj);

        protected abstract int ToHashCode();

        public static bool operator ==(EquatableType left, EquatableType right)
        {
            return EqualsCore(left, right);
        }

        public static bool operator !=(EquatableType left, EquatableType right)
        {
            return !EqualsCore(left, right);
        }

        /// <summary>
        ///     Checks if the given value is present in the vector
        /// </summary>
        /// <param name="vector">the vector</param>
        /// <returns>true if present else false</returns>
        public bool In(EquatableType[] vector)
        {
            // Array's IList.Contains calls Equals on each element, so membership uses the subclass
            // EqualsTo. A null vector throws, because the cast yields null.
            return ((IList) vector).Contains(this);
        }

        public bool NotIn(EquatableType[] vector)
        {
            return !((IList) vector).Contains(this);
        }

        public override bool Equals(object obj)
        {
            return EqualsTo(obj);
        }

        public override int GetHashCode()
        {
            return ToHashCode();
        }

        private static bool EqualsCore(EquatableType first, EquatableType second)
        {
            var isLeftNull = first is null;
            var isRightNull = second is null;

            // Exactly one null operand gives false and two null operands give true. Only when both
            // are set is the virtual Equals called.
            if (isLeftNull ^ isRightNull)
                return false;

            return isLeftNull || first.Equals(second);
        }
    }
}
