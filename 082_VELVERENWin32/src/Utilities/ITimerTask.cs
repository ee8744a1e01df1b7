using VELVEREN.Win32.Agent.Entity.TimerThread;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities
{
    public interface ITimerTask
    {
        DateTimeOffset CalculateDateTimeForTheNextDayOfTheWeek(DateTimeOffset dateTime, ICollection<int> daysOfTheWeek, bool considerToday = true);

        int GetThreadCountByEventKey(EventKey eventKey);

        EventEntity GetEventInfoBySubscriptionId(int subscriptionId);

        int Subscribe(EventKey eventKey, int recurrenceInterval, Recurrence recurrence, Action actionMethod);

        int Subscribe(EventKey eventKey, int recurrenceInterval, Recurrence recurrence, Func<Task> actionMethod);

        int SubscribeAsyncFromRandomInterval(EventKey eventKey, int recurrenceInterval, Recurrence recurrence, Func<Task> actionMethod, int randomInterval = 3600);

        int SubscribeAsyncFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, ICollection<int> listOfDays, Recurrence recurrence, Func<Task> actionMethod);

        int SubscribeAsyncFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, Recurrence recurrence, Func<Task> actionMethod);

        int SubscribeAsyncFromTime(EventKey eventKey, DateTimeOffset dateTime, ICollection<int> listOfDays, Recurrence recurrence, Func<Task> actionMethod);

        int SubscribeFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, ICollection<int> listOfDays, Recurrence recurrence, Action actionMethod);

        int SubscribeFromTime(string eventKey, DateTimeOffset dateTime, int recurrenceInterval, ICollection<int> listOfDays, Recurrence recurrence, Action actionMethod);

        int SubscribeFromTime(EventKey eventKey, DateTimeOffset dateTime, ICollection<int> listOfDays, Recurrence recurrence, Action actionMethod);

        int SubscribeFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, Recurrence recurrence, Action actionMethod);

        bool Unsubscribe(int id);

        bool UnsubscribeAllEvents();

        bool UnsubscribeAllEvents(EventKey eventKey);

        void UpdateEventTimeInterval(EventKey eventKey, int recurrenceInterval);
    }
}
