/*
 * Contract for storing, checking and advancing the next run time, used by ManifestService after
 * each upload.
 */
using System;
using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Collector.Interfaces
{
    internal interface IExecutionScheduler
    {
        void UpdateExecutionProperties(IModuleArgs moduleArgs);
        bool HasNextExecTimeCome(IModuleArgs moduleArgs);
        TimeSpan TimeUntilNextRun();
        void SaveNextExecTime(bool isForcedExecution);
    }
}
