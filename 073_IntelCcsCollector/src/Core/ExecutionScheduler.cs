/*
 * Keeps a stored schedule of when the collector should run next, using three storage keys: the
 * next run date, the run interval and a random delay window. UpdateExecutionProperties copies
 * incoming values into storage. HasNextExecTimeCome and TimeUntilNextRun read the stored date, and
 * SaveNextExecTime moves it forward after a run. Interval and delay fall back to 21 and 3 days
 * when they were never stored.
 */
using System;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Collector.Interfaces;
using Intel.Ccs.Collector.Utils;

namespace Intel.Ccs.Collector.Core
{
    internal class ExecutionScheduler : IExecutionScheduler
    {
        private readonly ILogger _logger;
        private readonly IStorage _storage;
        private static readonly TimeSpan DefaultRunInterval = TimeSpan.FromDays(21);
        private static readonly TimeSpan DefaultRunDelay = TimeSpan.FromDays(3);
        private const string NextExecutionDateKey = "NextExecutionDate";
        private const string RunIntervalKey = "RunInterval";
        private const string RunDelayKey = "RunDelay";

        public ExecutionScheduler(ILogger logger, IStorage storage)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
        }

        /// <summary>
        /// Each of the three properties is optional and handled on its own; a value that fails to
        /// parse is logged as an error and leaves the stored value as it was.
        /// </summary>
        public void UpdateExecutionProperties(IModuleArgs moduleArgs)
        {
            if (moduleArgs.Properties.ContainsKey(NextExecutionDateKey))
            {
                var nextExecutionDateStr = moduleArgs.Properties.GetValue(NextExecutionDateKey);

                // The value is the long form read by DateTime.FromBinary, which carries ticks and
                // Kind, not a formatted date string.
                if (long.TryParse(nextExecutionDateStr, out var nextExecutionDateBinary))
                {
                    var nextExecutionDate = DateTime.FromBinary(nextExecutionDateBinary);
                    _storage.UpsertAsync(NextExecutionDateKey, nextExecutionDate);
                    _logger.LogMessage(LogLevel.Information, $"Updated: '{NextExecutionDateKey}' to {nextExecutionDate}'", nameof(UpdateExecutionProperties));
                }
                else
                {
                    _logger.LogMessage(LogLevel.Error, $"Cannot Update: '{NextExecutionDateKey}' to '{nextExecutionDateStr}'", nameof(UpdateExecutionProperties));
                }
            }
            // Interval and delay arrive as seconds; for example "1814400" stores 21 days.
            if (moduleArgs.Properties.ContainsKey(RunIntervalKey))
            {
                var runIntervalStr = moduleArgs.Properties.GetValue(RunIntervalKey);
                SetExecutionProperties(RunIntervalKey, runIntervalStr);
            }

            if (moduleArgs.Properties.ContainsKey(RunDelayKey))
            {
                var runDelayStr = moduleArgs.Properties.GetValue(RunDelayKey);
                SetExecutionProperties(RunDelayKey, runDelayStr);
            }
        }

        /// <summary>
        /// A forced run, or one with no saved date, proceeds without comparing dates; otherwise the
        /// current UTC time must be strictly later than the stored date.
        /// </summary>
        public bool HasNextExecTimeCome(IModuleArgs moduleArgs)
        {
            if (moduleArgs.IsForcedExecution || !_storage.Contains(NextExecutionDateKey))
            {
                return true;
            }

            var nextExecutionDate = _storage.GetStorageValue(NextExecutionDateKey, DateTime.UtcNow);
            var currentDT = DateTime.UtcNow;

            return currentDT > nextExecutionDate;
        }

        /// <summary>
        /// Negative once the stored date has passed; TimeSpan.Zero when no date is stored.
        /// </summary>
        public TimeSpan TimeUntilNextRun()
        {
            if (_storage.Contains(NextExecutionDateKey))
            {
                var nextExecutionDate = _storage.GetStorageValue(NextExecutionDateKey, DateTime.UtcNow);
                var currentDT = DateTime.UtcNow;

                var timeUntilNextRun = nextExecutionDate.Subtract(currentDT);

                return timeUntilNextRun;
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// Forced runs leave the schedule as it is. Otherwise the base is the previously stored
        /// date, or now if none, plus the interval and a random number of whole minutes below the
        /// delay; with defaults, a date D becomes D plus 21 days plus 0 to 4319 minutes.
        /// </summary>
        public void SaveNextExecTime(bool isForcedExecution)
        {
            if (!isForcedExecution)
            {
                var nextExecutionDate = _storage.GetStorageValue(NextExecutionDateKey, DateTime.UtcNow);
                var runInterval = _storage.GetStorageValue(RunIntervalKey, DefaultRunInterval);
                var manifestRunDelay = _storage.GetStorageValue(RunDelayKey, DefaultRunDelay);

                var runDelayMinutes = manifestRunDelay.TotalMinutes;
                // The cast drops fractional minutes, and Next excludes its argument, so a zero
                // delay adds nothing.
                var randomNumberInMinutes = new Random().Next((int)runDelayMinutes);

                nextExecutionDate = nextExecutionDate.AddMinutes(runInterval.TotalMinutes);
                nextExecutionDate = nextExecutionDate.AddMinutes(randomNumberInMinutes);

                _storage.UpsertAsync(NextExecutionDateKey, nextExecutionDate);
                _logger.LogMessage(LogLevel.Information, $"Next execution date: '{nextExecutionDate}'", nameof(SaveNextExecTime));
            }
        }

        /// <summary>
        /// Parses the text as seconds, so "90" stores 1.5 minutes; a failed parse only logs.
        /// </summary>
        private void SetExecutionProperties(string key, string valStr)
        {
            if (double.TryParse(valStr, out var dblValue))
            {
                var value = TimeSpan.FromSeconds(dblValue);
                _storage.UpsertAsync(key, value);
                _logger.LogMessage(LogLevel.Information, $"Updated: '{key}' to ({dblValue}) sec.", nameof(SetExecutionProperties));
            }
            else
            {
                _logger.LogMessage(LogLevel.Error, $"Cannot Update: '{key}' to ({valStr}) sec.", nameof(SetExecutionProperties));
            }
        }
    }
}
