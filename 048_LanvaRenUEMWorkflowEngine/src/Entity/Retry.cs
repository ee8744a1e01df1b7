/*
 * Retry settings of a state: the error names it applies to, an interval in seconds, an attempt
 * limit and a BackoffRate.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public class Retry : ICloneable
    {
        public List<string> ErrorEquals { get; set; }

        public int IntervalSeconds { get; set; }

        public int MaxAttempts { get; set; }

        public double BackoffRate { get; set; }

        /// <summary>
        /// Copies the three value fields, but ErrorEquals is assigned by reference, so the clone
        /// and its source share one list and item changes show in both.
        /// </summary>
        public object Clone()
        {
            return new Retry
            {
                MaxAttempts = this.MaxAttempts,
                BackoffRate = this.BackoffRate,
                ErrorEquals = this.ErrorEquals,
                IntervalSeconds = this.IntervalSeconds
            };
        }
    }
}
