/*
 * Base for ordered value wrappers. Subclasses supply ComparesTo, EqualsTo and ToHashCode, and this
 * class routes the relational operators, Equals, GetHashCode and IComparable.CompareTo to them.
 * Every operator, including == and !=, goes through CompareToCore and so through ComparesTo. In,
 * NotIn and Equals go through EqualsTo instead, so the two must agree for In and == to give the
 * same answer. InRange is built on the operators.
 */
using System;
using System.Collections;
using System.IO;

namespace LanvaRen.UEM.Primitives
{
    public abstract class ComparableType : IComparable, IRangeOperators<ComparableType>, IInOperators<ComparableType>
    {
        protected abstract int ComparesTo(object obj);

        protected abstract bool EqualsTo(object obj);

        protected abstract int ToHashCode();

        public static bool operator ==(ComparableType left, ComparableType right)
        {
            return CompareToCore(left, right) == 0;
        }

        public static bool operator !=(ComparableType left, ComparableType right)
        {
            return CompareToCore(left, right) != 0;
        }

        public static bool operator <(ComparableType left, ComparableType right)
        {
            return CompareToCore(left, right) < 0;
        }

        public static bool operator <=(ComparableType left, ComparableType right)
        {
            return CompareToCore(left, right) <= 0;
        }

        public static bool operator >(ComparableType left, ComparableType right)
        {
            return CompareToCore(left, right) > 0;
        }

        public static bool operator >=(ComparableType left, ComparableType right)
        {
            return CompareToCore(left, right) >= 0;
        }

        /// <summary>
        ///     Checks if the given value is present in the vector
        /// </summary>
        /// <param name="vector">the vector</param>
        /// <returns>true if present else false</returns>
        public bool In(ComparableType[] vector)
        {
            // Array's IList.Contains tests each element with Equals, that is EqualsTo, not
            // ComparesTo. The vector must not be null, because the cast then yields null and the
            // call throws.
            return ((IList) vector).Contains(this);
        }

        public bool NotIn(ComparableType[] vector)
        {
            return !((IList) vector).Contains(this);
        }

        public bool InRange(ComparableType lower, ComparableType upper)
        {
            // The bounds are checked before the value is tested, so reversed bounds throw even
            // when this value lies between them. NotInRange throws the same way, since it calls
            // this method.
            if (lower > upper)
                throw new InvalidDataException("Lower bound must not be greater than upper bound");

            // Both bounds are inclusive: for a Number 10, InRange(1, 10) is true and InRange(1, 9)
            // is false.
            return this >= lower && this <= upper;
        }

        public bool NotInRange(ComparableType lower, ComparableType upper)
        {
            return !InRange(lower, upper);
        }

        public override bool Equals(object obj)
        {
            return EqualsTo(obj);
        }

        public override int GetHashCode()
        {
            return ToHashCode();
        }

        public int CompareTo(object obj)
        {
            return ComparesTo(obj);
        }

        /// <summary>
        /// Null sorts below any instance and equals only null, so a null operand is never
        /// dereferenced. For example, null &lt; x is true and null == null is true.
        /// </summary>
        private static int CompareToCore(ComparableType object1, ComparableType object2)
        {
            var isLeftNull = object1 is null;
            var isRightNull = object2 is null;

            if (isLeftNull)
                return isRightNull ? 0 : -1;

            if (isRightNull)
                return 1;

            return object1.CompareTo(object2);
        }
    }
}
