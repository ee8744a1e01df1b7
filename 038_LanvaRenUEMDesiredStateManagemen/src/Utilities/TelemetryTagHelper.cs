/*
 * Turns a number into a bucket label for a telemetry tag, using ascending bounds. A value below
 * the first bound gives '<first', a value between two bounds gives 'low-(high-1)', and a value at
 * or above the last bound gives '>=last'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    public static class TelemetryTagHelper
    {
        public static string GetRangeTag(int value, IReadOnlyCollection<int> rangeBounds)
        {
            if (rangeBounds == null || !rangeBounds.Any())
            {
                return String.Empty;
            }

            var previousBound = rangeBounds.First();

            // The bounds must rise strictly; null, empty, equal or falling bounds yield an empty
            // string instead of a label.
            foreach (var bound in rangeBounds.Skip(1))
            {
                if (bound <= previousBound)
                {
                    return string.Empty;
                }

                previousBound = bound;
            }

            previousBound = rangeBounds.First();

            if (value < previousBound)
            {
                return $"<{previousBound}";
            }

            // With bounds {5, 20}, 3 gives '<5', both 5 and 19 give '5-19', and 20 gives '>=20';
            // with a single bound {5}, the only labels are '<5' and '>=5'.
            foreach (var bound in rangeBounds.Skip(1))
            {
                if (value < bound)
                {
                    return $"{previousBound}-{bound - 1}";
                }

                previousBound = bound;
            }

            return $">={previousBound}";
        }
    }
}
