using VELVEREN.Win32.Agent.Entity.TimerThread;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Common.Extensions;

namespace VELVEREN.Win32.Utilities
{
    public class TimerTask : ITimerTask, IDisposable
    {
        // Disposed flag
        private bool disposedValue = false;

        private const int MAX_DELTA = 30;

        // Semaphore guarding the recalibration
        private readonly SemaphoreSlim counterSemaphore = new(1, 1);

        // Logger
        private readonly ILogger<TimerTask> logger;

        private readonly ISuspendResumeNotificationWrapper suspendResume;

        // Subscription counter
        private int counter;

        private long lastSuspendedTime;

        // RandomNumberGenerator
        private readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

        private ConcurrentDictionary<int, EventEntity> eventEntities = new();

        /// <summary>
        /// Initializes a new instance of the <see cref="TimerTask"/> class.
        /// </summary>
        public TimerTask(ILogger<TimerTask> logger, ISuspendResumeNotificationWrapper suspendResume)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.suspendResume = suspendResume ?? throw new ArgumentNullException(nameof(suspendResume));

            suspendResume.SuspendResumeNotificationUpdated += DeviceNotifyCallback;
        }

        /// <summary>
        /// Finalizer.
        /// </summary>
        ~TimerTask()
        {
            Dispose(false);
        }

        /// <summary>
        /// Computes next occurence for a given days of the week for a given event date.
        /// If list of the days is empty, returns an event date.
        /// </summary>
        /// <param name="dateTime">DateTime of the event.</param>
        /// <param name="daysOfTheWeek">List of DayOfWeek.</param>
        /// <param name="considerToday">Consider today, by default it's true. If passed value of this parameter will be false, today will not be considered as a next occurence.</param>
        /// <returns>DateTime of the next oocurense.</returns>
        public DateTimeOffset CalculateDateTimeForTheNextDayOfTheWeek(DateTimeOffset dateTime, ICollection<int> daysOfTheWeek, bool considerToday = true)
        {
            try
            {
                if (daysOfTheWeek is null || daysOfTheWeek.Count <= 0)
                {
                    logger.LogWarning("Received a null or an empty list for the days of the week.");
                    return dateTime;
                }

                var currentDayOfWeek = (int)dateTime.DayOfWeek;
                if (considerToday && daysOfTheWeek.Contains(currentDayOfWeek) && dateTime > DateTimeOffset.UtcNow)
                {
                    return dateTime;
                }

                var delta = 0;
                for (var i = 0; i < 7; i++)
                {
                    currentDayOfWeek = currentDayOfWeek == 6 ? 0 : currentDayOfWeek + 1;
                    delta += 1;
                    if (daysOfTheWeek.Contains(currentDayOfWeek))
                    {
                        break;
                    }
                }

                return dateTime.AddDays(delta);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unable to compute the next execution for {dateTime} and list of days {@daysOfTheWeek}", dateTime, daysOfTheWeek);
            }

            return dateTime;
        }

        /// <summary>
        /// Dispose timer task instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Get thread count by event key.
        /// </summary>
        /// <param name="eventKey">Event key.</param>
        /// <returns>Returns count of existing threads with matching event key.</returns>
        public int GetThreadCountByEventKey(EventKey eventKey)
        {
            return eventEntities?.Count(e => e.Value.EventKey.Equals(eventKey)) ?? 0;
        }

        /// <summary>
        /// Get thread by subscription Id.
        /// </summary>
        /// <param name="subscriptionId">Subscription Id.</param>
        /// <returns>Returns thread  with matching subscription Id.</returns>
        public EventEntity GetEventInfoBySubscriptionId(int subscriptionId)
        {
            return eventEntities != null && eventEntities.TryGetValue(subscriptionId, out var eventEntity) ? eventEntity : null;
        }

        #region SubScribe methods.

        /// <summary>
        /// Subscribe to an event without specifying the event execution time. Event will be triggered after a given interval.
        /// </summary>
        /// <param name="eventKey">Event key, an identifier for an event of choice.</param>
        /// <param name="recurrenceInterval">Interval between occurences.</param>
        /// <param name="recurrence">Event recurence type.</param>
        /// <param name="actionMethod">Method executed on event trigger.</param>
        /// <returns>Subscription Id.</returns>
        public int Subscribe(EventKey eventKey, int recurrenceInterval, Recurrence recurrence, Action actionMethod)
        {
            return SubscribeFromTime(eventKey, DateTimeOffset.MinValue, recurrenceInterval, null, recurrence, actionMethod);
        }

        /// <summary>
        /// Subscribe to an event without specifying the event execution time. Event will be triggered after a given interval.
        /// </summary>
        /// <param name="eventKey">Event key, an identifier for an event of choice.</param>
        /// <param name="recurrenceInterval">Interval between occurences.</param>
        /// <param name="recurrence">Event recurrence type.</param>
        /// <param name="actionMethod">Method executed on event trigger.</param>
        /// <returns>Subscription Id.</returns>
        public int Subscribe(EventKey eventKey, int recurrenceInterval, Recurrence recurrence, Func<Task> actionMethod)
        {
            return SubscribeAsyncFromTime(eventKey, DateTimeOffset.MinValue, recurrenceInterval, null, recurrence, actionMethod);
        }

        /// <summary>
        /// Subscribe at time.
        /// </summary>
        /// <param name="eventKey">Event key, an identifier for an event of choice.</param>
        /// <param name="recurrenceInterval">Interval between occurences.</param>
        /// <param name="recurrence">Event recurrence type.</param>
        /// <param name="actionMethod">Method executed on event trigger.</param>
        /// <param name="randomInterval">Random interval.</param>
        /// <returns>Subscription Id.</returns>
        public int SubscribeAsyncFromRandomInterval(EventKey eventKey, int recurrenceInterval, Recurrence recurrence, Func<Task> actionMethod, int randomInterval = 3600)
        {
            return SubscribeAsyncFromTime(eventKey, DateTimeOffset.UtcNow.AddSeconds(random.GetRandomNumber(0, randomInterval)),
                                          recurrenceInterval, null, recurrence, actionMethod);
        }

        /// <summary>
        /// Subscribe for an async action at a given time with an optional recurrence interval. The interval's starting point will be the computed time.
        /// </summary>
        /// <param name="eventKey">Event key, an identifier for an event of choice.</param>
        /// <param name="dateTime">Event execution date and time.</param>
        /// <param name="recurrenceInterval">Interval between occurences.</param>
        /// <param name="listOfDays">List of days for event occurence, apply only to instances of Recurrence.WeeklySelectedDays.</param>
        /// <param name="recurrence">Event recurrence type.</param>
        /// <param name="actionMethod">Async method executed on event trigger.</param>
        /// <returns>Subscription Id.</returns>
        public int SubscribeAsyncFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, ICollection<int> listOfDays, Recurrence recurrence, Func<Task> actionMethod)
        {
            try
            {
                var id = Interlocked.Increment(ref counter);

                var entity = new EventEntity
                {
                    Id = id,
                    EventKey = eventKey,
                    Recurrence = recurrence,
                    ListOfDaysForWeek = listOfDays,
                    RecurrenceInterval = recurrenceInterval,
                    DateTime = dateTime != DateTimeOffset.MinValue ? dateTime : DateTimeOffset.UtcNow,
                    AsyncAction = actionMethod
                };

                entity.DateTime = ComputeNextExecution(entity, true);
                entity.Handle = CreateAsyncSubscription(entity);
                eventEntities.TryAdd(id, entity);

                logger.LogDebug("Created async {@EventEntity}", entity);

                return id;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unexpected error in SubscribeAsyncFromTime");
                throw;
            }
        }

        /// <summary>
        /// Subscribe for an async action at a given time with an optional recurrence interval. The interval's starting point will be the computed time.
        /// </summary>
        /// <param name="eventKey">Event key, an identifier for an event of choice.</param>
        /// <param name="dateTime">Event execution date and time.</param>
        /// <param name="recurrenceInterval">Interval between occurences.</param>
        /// <param name="recurrence">Event recurrence type.</param>
        /// <param name="actionMethod">Async method executed on event trigger.</param>
        /// <returns>Subscription Id.</returns>
        public int SubscribeAsyncFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, Recurrence recurrence, Func<Task> actionMethod)
        {
            return SubscribeAsyncFromTime(eventKey, dateTime, recurrenceInterval, null, recurrence, actionMethod);
        }

        /// <summary>
        /// Subscribe for an async action at a given time with an optional recurrence interval. The interval's starting point will be the computed time.
        /// Intended for a use with Recurrence.WeeklySelectedDays.
        /// </summary>
        /// <param name="eventKey">Event key, an identifier for an event of choice.</param>
        /// <param name="dateTime">Event execution date and time.</param>
        /// <param name="listOfDays">List of days for event occurence.</param>
        /// <param name="recurrence">Event recurrence type. Applies only for Recurrence.WeeklySelectedDays.</param>
        /// <param name="actionMethod">Async method executed on event trigger.</param>
        /// <returns>Subscription Id.</returns>
        public int SubscribeAsyncFromTime(EventKey eventKey, DateTimeOffset dateTime, ICollection<int> listOfDays, Recurrence recurrence, Func<Task> actionMethod)
        {
            return SubscribeAsyncFromTime(eventKey, dateTime, 0, listOfDays, recurrence, actionMethod);
        }

        /// <summary>
        /// Subscribe with random interval. Method will wait execute the action at a random interval between 0 and passsed value in seconds.
        /// </summary>
        /// <param name="eventKey">Event key, an identifier for an event of choice.</param>
        /// <param name="recurrenceInterval">Interval between occurrences.</param>
        /// <param name="recurrence">Event recurrence type.</param>
        /// <param name="actionMethod">Method executed on event trigger.</param>
        /// <param name="randomInterval">Time interval in seconds, starting point of after which actionMethod will be executed.</param>
        /// <returns>Subscription Id.</returns>
        public int SubscribeFromRandomInterval(EventKey eventKey, int recurrenceInterval, Recurrence recurrence, Action actionMethod, int randomInterval = 3600)
        {
            return SubscribeFromTime(eventKey, DateTimeOffset.UtcNow.AddSeconds(random.GetRandomNumber(0, randomInterval)),
                                          recurrenceInterval, null, recurrence, actionMethod);
        }

        /// <summary>
        /// Subscribe for an action at a given time with an optional recurrence interval. The action within recurrence interval will be executed following a computed time.
        /// </summary>
        /// <param name="eventKey">EventKey identifier of choice.</param>
        /// <param name="dateTime">Event execution date and time.</param>
        /// <param name="recurrenceInterval">Recurrence interval.</param>
        /// <param name="listOfDays">List of days.</param>
        /// <param name="recurrence">Recurrence.</param>
        /// <param name="actionMethod">Method to be execed on trigger.</param>
        /// <returns>Subscription Id.</returns>
        public int SubscribeFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, ICollection<int> listOfDays, Recurrence recurrence, Action actionMethod)
        {
            try
            {
                return SubscribeFromTime(eventKey, dateTime, recurrenceInterval, listOfDays, recurrence, actionMethod, false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unexpected error in SubscribeFromTime");
                throw;
            }
        }

        /// <summary>
        /// Subscribe for an action at a given time with an optional recurrence interval. The action within recurrence interval will be executed following a computed time.
        /// </summary>
        /// <param name="eventKey">EventKey identifier of choice.</param>
        /// <param name="dateTime">Event execution date and time.</param>
        /// <param name="recurrenceInterval">Recurrence interval.</param>
        /// <param name="listOfDays">List of days.</param>
        /// <param name="recurrence">Recurrence.</param>
        /// <param name="actionMethod">Method to be execed on trigger.</param>
        /// <returns>Subscription Id.</returns>
        public int SubscribeFromTime(string eventKey, DateTimeOffset dateTime, int recurrenceInterval, ICollection<int> listOfDays, Recurrence recurrence, Action actionMethod)
        {
            return SubscribeFromTime(eventKey.ToEnum<EventKey>(true), dateTime, recurrenceInterval, listOfDays, recurrence, actionMethod);
        }

        /// <summary>
        /// Subscribe for an action at a given time with an optional recurrence interval. The recurrence interval will be applied from a computed time.
        /// </summary>
        /// <param name="eventKey">EventKey identifier of choice.</param>
        /// <param name="dateTime">Event execution date and time.</param>
        /// <param name="listOfDays">List of days.</param>
        /// <param name="recurrence">Recurrence.</param>
        /// <param name="actionMethod">Method to be execed on trigger.</param>
        /// <returns>Subscription Id.</returns>
        public int SubscribeFromTime(EventKey eventKey, DateTimeOffset dateTime, ICollection<int> listOfDays, Recurrence recurrence, Action actionMethod)
        {
            return SubscribeFromTime(eventKey, dateTime, 0, listOfDays, recurrence, actionMethod);
        }

        /// <summary>
        /// Subscribe for an action at a given time with an optional recurrence interval. The interval's starting point will be the computed time.
        /// </summary>
        /// <param name="eventKey">Event key, an identifier for an event of choice.</param>
        /// <param name="dateTime">Event execution date and time.</param>
        /// <param name="recurrenceInterval">Interval between occurences.</param>
        /// <param name="recurrence">Event recurrence type.</param>
        /// <param name="actionMethod">Method executed on event trigger.</param>
        /// <returns>Subscription Id.</returns>
        public int SubscribeFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, Recurrence recurrence, Action actionMethod)
        {
            return SubscribeFromTime(eventKey, dateTime, recurrenceInterval, null, recurrence, actionMethod);
        }

        /// <summary>
        /// Subscribe for an action at a given time with an optional recurrence interval. The interval's starting point will be the passed time, unless it's a past time.
        /// </summary>
        /// <param name="eventKey">EventKey identifier of choice.</param>
        /// <param name="dateTime">Event execution date and time.</param>
        /// <param name="recurrenceInterval">Recurrence interval.</param>
        /// <param name="listOfDays">List of days.</param>
        /// <param name="recurrence">Recurrence interval.</param>
        /// <param name="actionMethod">Method to be execed on trigger.</param>
        /// <returns>Subscription Id.</returns>
        public int SubscribeFromExactTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, ICollection<int> listOfDays, Recurrence recurrence, Action actionMethod)
        {
            try
            {
                return SubscribeFromTime(eventKey, dateTime, recurrenceInterval, listOfDays, recurrence, actionMethod, true);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unexpected error in SubscribeFromTime");
                throw;
            }
        }

        /// <summary>
        /// Subscribe for an action at a given time with an optional recurrence interval. The interval's starting point will be the passed time, unless it's a past time.
        /// </summary>
        /// <param name="eventKey">EventKey identifier of choice.</param>
        /// <param name="dateTime">Event execution date and time.</param>
        /// <param name="recurrenceInterval">Recurrence interval.</param>
        /// <param name="listOfDays">List of days.</param>
        /// <param name="recurrence">Recurrence interval.</param>
        /// <param name="actionMethod">Method to be execed on trigger.</param>
        /// <returns>Subscription Id.</returns>
        public int SubscribeFromExactTime(EventKey eventKey, DateTimeOffset dateTime, ICollection<int> listOfDays, Recurrence recurrence, Action actionMethod)
        {
            return SubscribeFromExactTime(eventKey, dateTime, 0, listOfDays, recurrence, actionMethod);
        }

        /// <summary>
        /// Subscribe for an action at a given time with an optional recurrence interval. The interval's starting point will be the passed time, unless it's a past time.
        /// </summary>
        /// <param name="eventKey">Event key, an identifier for an event of choice.</param>
        /// <param name="dateTime">Event execution date and time.</param>
        /// <param name="recurrenceInterval">Interval between occurences.</param>
        /// <param name="recurrence">Event recurrence type.</param>
        /// <param name="actionMethod">Method executed on event trigger.</param>
        /// <returns>Subscription Id.</returns>
        public int SubscribeFromExactTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, Recurrence recurrence, Action actionMethod)
        {
            return SubscribeFromExactTime(eventKey, dateTime, recurrenceInterval, null, recurrence, actionMethod);
        }

        #endregion SubScribe methods.

        /// <summary>
        /// Removes a subscription with a given id.
        /// </summary>
        /// <param name="id">Subscription id.</param>
        /// <returns>True if removed, otherwise false.</returns>
        public bool Unsubscribe(int id)
        {
            try
            {
                if (eventEntities.TryRemove(id, out var eventEntity))
                {
                    eventEntity.Handle?.Dispose();
                    eventEntity.Handle = null;
                    return true;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unsubscribe exception.");
            }

            return false;
        }

        /// <summary>
        /// Removes all subscribed events.
        /// </summary>
        /// <returns>True if removed, otherwise false.</returns>
        public bool UnsubscribeAllEvents()
        {
            try
            {
                using var enumerator = eventEntities.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var keyValuePair = enumerator.Current;
                    Unsubscribe(keyValuePair.Key);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "UnsubscribeAllEvents exception");
            }

            return true;
        }

        /// <summary>
        /// Removes all subscriptions for a given eventKey.
        /// </summary>
        /// <param name="eventKey">EventKey of choice.</param>
        /// <returns>True if removed, otherwise false.</returns>
        public bool UnsubscribeAllEvents(EventKey eventKey)
        {
            try
            {
                using var enumerator = eventEntities.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var keyValuePair = enumerator.Current;
                    if (keyValuePair.Value.EventKey.Equals(eventKey))
                    {
                        Unsubscribe(keyValuePair.Value.Id);
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "{methodName}({eventKey}) exception", nameof(UnsubscribeAllEvents), eventKey);
            }

            return true;
        }

        /// <summary>
        /// Update periodic recurrence interval.
        /// </summary>
        /// <param name="eventKey">EventKey of choice.</param>
        /// <param name="recurrenceInterval">The new interval between occurences.</param>
        public void UpdateEventTimeInterval(EventKey eventKey, int recurrenceInterval)
        {
            try
            {
                using var enumerator = eventEntities.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var keyValuePair = enumerator.Current;
                    if (keyValuePair.Value.EventKey.Equals(eventKey))
                    {
                        keyValuePair.Value.Handle?.Dispose();
                        keyValuePair.Value.RecurrenceInterval = recurrenceInterval;

                        if (keyValuePair.Value.Action != null)
                        {
                            keyValuePair.Value.Handle = CreateSubscription(keyValuePair.Value);
                        }
                        else
                        {
                            keyValuePair.Value.Handle = CreateAsyncSubscription(keyValuePair.Value);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "{methodName}({eventKey}) exception", nameof(UpdateEventTimeInterval), eventKey);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // DISPOSE OF MANAGED RESOURCES...
                    UnsubscribeAllEvents();
                    counterSemaphore?.Dispose();
                    suspendResume?.Dispose();
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Subscribe for an action at a given time with an optional recurrence interval. The interval's starting point will be the computed time.
        /// </summary>
        /// <param name="eventKey">Event key, an identifier for an event of choice.</param>
        /// <param name="dateTime">Event execution date and time.</param>
        /// <param name="recurrenceInterval">Interval between occurences.</param>
        /// <param name="listOfDays">List of days for event occurence, apply only to instances of Recurrence.WeeklySelectedDays.</param>
        /// <param name="recurrence">Event recurrence type.</param>
        /// <param name="actionMethod">Method executed on event trigger.</param>
        /// <param name="isExactTime">Is the execution at an exact time.</param>
        /// <returns>Subscription Id.</returns>
        private int SubscribeFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, ICollection<int> listOfDays, Recurrence recurrence, Action actionMethod, bool isExactTime)
        {
            var id = Interlocked.Increment(ref counter);

            var entity = new EventEntity
            {
                Id = id,
                EventKey = eventKey,
                Recurrence = recurrence,
                ListOfDaysForWeek = listOfDays,
                RecurrenceInterval = recurrenceInterval,
                DateTime = dateTime != DateTimeOffset.MinValue ? dateTime : DateTimeOffset.UtcNow,
                Action = actionMethod
            };

            var considerNow = true;
            if (isExactTime && entity.DateTime <= DateTimeOffset.UtcNow)
            {
                considerNow = false;
            }

            entity.DateTime = ComputeNextExecution(entity, considerNow);
            entity.Handle = CreateSubscription(entity);
            eventEntities.TryAdd(id, entity);

            logger.LogDebug("Created {@eventEntity}.", entity);

            return id;
        }

        private TimeSpan ComputeInterval(Recurrence recurrence, int recurrenceInterval)
        {
            return recurrence switch
            {
                Recurrence.Milliseconds => TimeSpan.FromMilliseconds(recurrenceInterval),
                Recurrence.Seconds => TimeSpan.FromSeconds(recurrenceInterval),
                Recurrence.Minutes => TimeSpan.FromMinutes(recurrenceInterval),
                Recurrence.Hours => TimeSpan.FromHours(recurrenceInterval),
                Recurrence.Days => TimeSpan.FromDays(recurrenceInterval),
                Recurrence.Months => TimeSpan.FromDays(recurrenceInterval * MAX_DELTA),
                _ => LogWarningAndReturn(recurrence),
            };
        }

        private TimeSpan LogWarningAndReturn(Recurrence recurrence)
        {
            logger.LogError("Unable to determine the correct recurrence for an entity: {recurrence}", recurrence);
            return TimeSpan.Zero;
        }

        private IDisposable LogWarningAndReturnNull()
        {
            logger.LogError("Unable to determine the correct recurrence for an entity.");
            return null;
        }

        private DateTimeOffset ComputeNextExecution(EventEntity eventEntity, bool considerNow)
        {
            return eventEntity.Recurrence switch
            {
                var recurrence when
                    recurrence == Recurrence.Milliseconds
                    || recurrence == Recurrence.Seconds
                    || recurrence == Recurrence.Minutes
                    || recurrence == Recurrence.Hours
                    || recurrence == Recurrence.Days
                    || recurrence == Recurrence.Months
                    || recurrence == Recurrence.Once => considerNow ?
                        eventEntity.DateTime : DateTimeOffset.UtcNow.Add(ComputeInterval(eventEntity.Recurrence, eventEntity.RecurrenceInterval)),

                Recurrence.WeeklySelectedDays => CalculateDateTimeForTheNextDayOfTheWeek(eventEntity.DateTime, eventEntity.ListOfDaysForWeek, considerNow),
                _ => DateTimeOffset.UtcNow,
            };
        }

        private IDisposable CreateAsyncIntervalTimerSubscription(EventEntity eventEntity, TimeSpan timespan)
        {
            logger.LogDebug("CreateAsyncIntervalTimerSubscription");
            if (timespan == TimeSpan.Zero)
            {
                throw new ArgumentException("Timespan can not be of value TimeSpan.Zero.");
            }

            return Observable.Timer(eventEntity.DateTime, timespan)
                             .ObserveOn(DefaultScheduler.Instance)
                             .Subscribe(async x =>
                              {
                                  try
                                  {
                                      logger.LogDebug("Async timer executing {eventKey}, {id} scheduled for {@datetime}.", eventEntity.EventKey, eventEntity.Id, eventEntity.DateTime);

                                      try
                                      {
                                          await eventEntity.AsyncAction.Invoke().ConfigureAwait(false);
                                      }
                                      catch (Exception e)
                                      {
                                          logger.LogError(e, "Invoke exception: {eventEntity}", eventEntity);
                                      }

                                      if (eventEntities.TryGetValue(eventEntity.Id, out var value))
                                      {
                                          value.DateTime = ComputeNextExecution(value, false);
                                      }
                                  }
                                  catch (Exception e)
                                  {
                                      logger.LogError(e, "Outer exception: {eventEntity}", eventEntity);
                                  }
                              });
        }

        private IDisposable CreateAsyncSubscription(EventEntity eventEntity)
        {
            return eventEntity.Recurrence switch
            {
                var recurrence when
                    recurrence == Recurrence.Milliseconds
                    || recurrence == Recurrence.Seconds
                    || recurrence == Recurrence.Minutes
                    || recurrence == Recurrence.Hours
                    || recurrence == Recurrence.Days
                    || recurrence == Recurrence.Months
                        => CreateAsyncIntervalTimerSubscription(eventEntity, ComputeInterval(eventEntity.Recurrence, eventEntity.RecurrenceInterval)),

                Recurrence.WeeklySelectedDays or Recurrence.Once => CreateAsyncTimerSubscription(eventEntity),
                _ => LogWarningAndReturnNull(),
            };
        }

        private IDisposable CreateAsyncTimerSubscription(EventEntity eventEntity)
        {
            return Observable.Timer(eventEntity.DateTime)
                    .ObserveOn(DefaultScheduler.Instance)
                    .Subscribe(async x =>
                    {
                        try
                        {
                            logger.LogDebug("Async timer executing {eventKey}, {id} scheduled for {@datetime}.", eventEntity.EventKey, eventEntity.Id, eventEntity.DateTime);

                            try
                            {
                                await eventEntity.AsyncAction.Invoke().ConfigureAwait(false);
                            }
                            catch (Exception e)
                            {
                                logger.LogError(e, "Invoke exception: {eventEntity}", eventEntity);
                            }

                            if (eventEntity.Recurrence == Recurrence.WeeklySelectedDays && eventEntities.ContainsKey(eventEntity.Id))
                            {
                                eventEntities.AddOrUpdate(eventEntity.Id, eventEntity, (_, value) =>
                                {
                                    value.Handle?.Dispose();
                                    value.DateTime = ComputeNextExecution(value, false);
                                    value.LastExecutionDateTime = DateTimeOffset.UtcNow;
                                    logger.LogDebug("Reschedule it for {@datetime}.", value.DateTime);
                                    value.Handle = CreateAsyncTimerSubscription(value);
                                    return value;
                                });
                            }
                            else if (eventEntity.Recurrence == Recurrence.Once)
                            {
                                Unsubscribe(eventEntity.Id);
                            }
                        }
                        catch (Exception e)
                        {
                            logger.LogError(e, "{@eventEntity}", eventEntity);
                        }
                    });
        }

        private IDisposable CreateIntervalTimerSubscription(EventEntity eventEntity, TimeSpan timespan)
        {
            if (timespan == TimeSpan.Zero)
            {
                throw new ArgumentException("timespan can not be of value TimeSpan.Zero.");
            }

            return Observable.Timer(eventEntity.DateTime, timespan).ObserveOn(TaskPoolScheduler.Default)
                .Subscribe(x =>
                {
                    try
                    {
                        logger.LogDebug("Executing timer for {eventKey}, {id} scheduled for {@datetime}.", eventEntity.EventKey, eventEntity.Id, eventEntity.DateTime);

                        try
                        {
                            eventEntity.Action.Invoke();
                        }
                        catch (Exception e)
                        {
                            logger.LogError(e, "Invoke exception: {eventEntity}", eventEntity);
                        }

                        if (eventEntities.TryGetValue(eventEntity.Id, out var value))
                        {
                            value.DateTime = ComputeNextExecution(value, false);
                            value.LastExecutionDateTime = DateTimeOffset.UtcNow;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.LogError(e, "Outer exception: {@eventEntity}", eventEntity);
                    }
                }
                );
        }

        private IDisposable CreateSubscription(EventEntity eventEntity)
        {
            return eventEntity.Recurrence switch
            {
                var recurrence when
                    recurrence == Recurrence.Milliseconds
                    || recurrence == Recurrence.Seconds
                    || recurrence == Recurrence.Minutes
                    || recurrence == Recurrence.Hours
                    || recurrence == Recurrence.Days
                    || recurrence == Recurrence.Months
                    => CreateIntervalTimerSubscription(eventEntity, ComputeInterval(eventEntity.Recurrence, eventEntity.RecurrenceInterval)),
                Recurrence.WeeklySelectedDays or Recurrence.Once => CreateTimerSubscription(eventEntity),
                _ => LogWarningAndReturnNull(),
            };
        }

        private IDisposable CreateTimerSubscription(EventEntity eventEntity)
        {
            return Observable.Timer(eventEntity.DateTime).ObserveOn(TaskPoolScheduler.Default)
                .Subscribe(x =>
                {
                    logger.LogDebug("CreateTimerSubscription");
                    try
                    {
                        logger.LogDebug("Executing timer for {eventKey}, {id} scheduled for {@datetime}.", eventEntity.EventKey, eventEntity.Id, eventEntity.DateTime);
                        try
                        {
                            eventEntity.Action.Invoke();
                        }
                        catch (Exception e)
                        {
                            logger.LogError(e, "Invoke exception: {eventEntity}", eventEntity);
                        }

                        if (eventEntity.Recurrence == Recurrence.WeeklySelectedDays && eventEntities.ContainsKey(eventEntity.Id))
                        {
                            eventEntities.AddOrUpdate(eventEntity.Id, eventEntity, (key, value) =>
                            {
                                value.Handle?.Dispose();
                                value.DateTime = ComputeNextExecution(value, false);
                                value.LastExecutionDateTime = DateTimeOffset.UtcNow;
                                logger.LogDebug("Reschedule it for {@datetime}.", value.DateTime);
                                value.Handle = CreateTimerSubscription(eventEntity);

                                return value;
                            });
                        }
                        else if (eventEntity.Recurrence == Recurrence.Once)
                        {
                            Unsubscribe(eventEntity.Id);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.LogError(e, "Outer exception: {@eventEntity}", eventEntity);
                    }
                }
                );
        }

        /// <summary>
        /// Callback.
        /// </summary>
        /// <param name="context">IntPtr.</param>
        /// <param name="type">Type.</param>
        /// <param name="setting">IntPtr.</param>
        /// <returns>Exit status.</returns>
        private int DeviceNotifyCallback(IntPtr context, int type, IntPtr setting)
        {
            logger.LogDebug("DeviceNotifyCallback called with {type}", type);

            switch (type)
            {
                case SuspendResumeNotificationWrapper.PBT_APMSUSPEND:
                    Interlocked.Exchange(ref lastSuspendedTime, DateTimeOffset.Now.ToUnixTimeMilliseconds());
                    logger.LogDebug("Device is being suspended.");
                    break;

                case SuspendResumeNotificationWrapper.PBT_APMRESUMESUSPEND:
                case SuspendResumeNotificationWrapper.PBT_APMRESUMEAUTOMATIC:
                    Recalibrate();

                    break;
            }

            return 0;
        }

        private void Recalibrate()
        {
            if (!Overdue(ref lastSuspendedTime))
            {
                return;
            }

            try
            {
                counterSemaphore.Wait();

                if (Interlocked.Read(ref lastSuspendedTime) != 0 && Overdue(ref lastSuspendedTime))
                {
                    var now = DateTimeOffset.UtcNow;
                    var lastSuspended = DateTimeOffset.FromUnixTimeMilliseconds(Interlocked.Exchange(ref lastSuspendedTime, 0));

                    logger.LogDebug("Device was suspended, checking for missed tasks and rescheduling. {delta}", lastSuspended - now);

                    // A resume notification was received, check if any of the event entities exceeded the event execution time. Reschedule them.
                    var enumerator = eventEntities.GetEnumerator();
                    while (enumerator != null && enumerator.MoveNext())
                    {
                        var eventEntity = enumerator.Current.Value;
                        var eventEntityInterval = ComputeInterval(eventEntity.Recurrence, eventEntity.RecurrenceInterval);
                        var minutes = eventEntityInterval.TotalMinutes;
                        var lastExecution = eventEntity.LastExecutionDateTime;
                        var eventTime = eventEntity.DateTime;
                        if (eventEntity.Recurrence != Recurrence.Once && minutes > MAX_DELTA && lastExecution < now)
                        {
                            if (eventTime < now)
                            {
                                eventEntity.DateTime = now;
                            }

                            // Remove the existing schedule first
                            eventEntity.Handle.Dispose();

                            if (eventEntity.Action != null)
                            {
                                eventEntity.Handle = CreateSubscription(eventEntity);
                            }
                            else
                            {
                                eventEntity.Handle = CreateAsyncSubscription(eventEntity);
                            }

                            eventEntities.AddOrUpdate(eventEntity.Id, eventEntity, (_, _) => eventEntity);
                            logger.LogDebug("Recalibrated {event}", eventEntity);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError("Error during recalibrating events. {ex}", e);
            }
            finally
            {
                counterSemaphore.Release();
            }
        }

        internal static bool Overdue(ref long lastSuspendedTime)
        {
            return (DateTimeOffset.UtcNow - DateTimeOffset.FromUnixTimeMilliseconds(Interlocked.Read(ref lastSuspendedTime))).TotalMinutes > MAX_DELTA;
        }
    }
}
