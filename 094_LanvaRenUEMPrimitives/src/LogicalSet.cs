/*
 * Extends HashSet with overlap and subset tests built on LINQ. The negated and Any/All forms all
 * route back to these two tests, so null and empty input is handled in one place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.Primitives
{
    [Serializable]
    public class LogicalSet<T> : HashSet<T>
    {
        public LogicalSet()
        {
        }

        [ExcludeFromCodeCoverage]
        protected LogicalSet(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public bool Intersects(LogicalSet<T> input)
        {
            // Null or empty input counts as no overlap, so NotIntersects and its negation return
            // true for it.
            if (input == null || !input.Any())
                return false;

            var intersectSet = this.Intersect(input);

            return intersectSet.Any();
        }

        public bool Contains(LogicalSet<T> input)
        {
            if (input == null || !input.Any())
                return false;

            // Collects the elements of input that are missing from this set; none left means input
            // is a subset. With this {1,2,3}, input {2,3} gives true, while input {2,4} leaves {4}
            // and gives false. Null or empty input already returned false above, so NotContains is
            // true for it.
            var exceptSet = input.Except(this);

            return !exceptSet.Any();
        }

        public bool NotContains(LogicalSet<T> input)
        {
            return !Contains(input);
        }

        public bool NotIntersects(LogicalSet<T> input)
        {
            return !Intersects(input);
        }

        public bool Any(LogicalSet<T> input)
        {
            return Intersects(input);
        }

        public bool All(LogicalSet<T> input)
        {
            return Contains(input);
        }
    }
}
