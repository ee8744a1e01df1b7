/*
 * Record of one timed event: a synchronous or async action, the scheduled and last execution
 * times, an event key and id, a disposable handle, and recurrence settings with an interval and a
 * list of weekdays.
 */
namespace VELVEREN.Win32.Agent.Entity.TimerThread
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class EventEntity
    {
        public Action Action
        {
            get;
            set;
        }

        public Func<Task> AsyncAction { get; set; }

        public DateTimeOffset DateTime
        {
            get;
            set;
        }

        public DateTimeOffset LastExecutionDateTime
        {
            get;
            set;
        }

        public EventKey EventKey { get; set; }

        public IDisposable Handle
        {
            get;
            set;
        }

        public int Id
        {
            get;
            set;
        }

        public int RecurrenceInterval
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as an empty list rather than null, so callers can add days without creating the
        /// list first.
        /// </summary>
        public ICollection<int> ListOfDaysForWeek
        {
            get;
            set;
        } = new List<int>();

        public Recurrence Recurrence
        {
            get;
            set;
        }
    }
}
