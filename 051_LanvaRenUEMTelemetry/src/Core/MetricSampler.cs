/*
 * Makes the keep-or-drop decision for a sample rate, rejecting rates outside 0 to 1.
 */
using System;

namespace LanvaRen.UEM.Telemetry.Core
{
    public static class MetricSampler
    {
        public static bool Sample(double sampleRate)
        {
            if (sampleRate < 0 || sampleRate > 1)
            {
                throw new System.ArgumentOutOfRangeException(nameof(sampleRate), "Must be between 0 and 1 (inclusive).");
            }

            // With a draw in [0, 1) as System.Random gives, a rate of 0.25 keeps about a quarter
            // of calls and a rate of 0 keeps none.
            return RandomEx.Shared.NextDouble() < sampleRate;
        }
    }
}
