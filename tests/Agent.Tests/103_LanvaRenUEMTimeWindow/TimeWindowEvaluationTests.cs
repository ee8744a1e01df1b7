using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.TimeWindow.Entities;
using LanvaRen.UEM.TimeWindow.Extensions;
using LanvaRen.UEM.TimeWindow.Repositories;
using LanvaRen.UEM.TimeWindow.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using DayOfWeek = LanvaRen.UEM.TimeWindow.Entities.DayOfWeek;
using TimeWindowEntity = LanvaRen.UEM.TimeWindow.Entities.TimeWindow;

namespace Agent.Tests.LanvaRenUEMTimeWindow
{
    public class TimeWindowEvaluationTests
    {
        private sealed class Repository : ITimeWindowRepository
        {
            public ICollection<TimeWindowEntity> Windows = new List<TimeWindowEntity>();
            public Task<ICollection<TimeWindowEntity>> GetByTypeAsync(TimeWindowType timeWindowType) => Task.FromResult(Windows);
            public Task SaveAsync(ICollection<DeviceTimeWindow> timeWindows) => Task.CompletedTask;
            public Task DeleteAsync(ICollection<Guid> uuids) => Task.CompletedTask;
            public Task<ICollection<DeviceTimeWindow>> GetAllAsync() => Task.FromResult<ICollection<DeviceTimeWindow>>(new List<DeviceTimeWindow>());
        }

        private static readonly TimeWindowScheduleEvaluationService Schedules =
            new TimeWindowScheduleEvaluationService(NullLogger<TimeWindowScheduleEvaluationService>.Instance);

        private static DateTime Local(int day, int hour, int minute = 0) => new DateTime(2024, 3, day, hour, minute, 0, DateTimeKind.Local);

        private static DailySchedule Daily(string start, string end) =>
            new DailySchedule { StartDate = new DateTime(2024, 3, 1), EndDate = new DateTime(2024, 3, 31), StartTime = start, EndTime = end };

        [Fact]
        public async Task EvaluateAsync_ThroughRegistration_ReportsInOutAndUnavailable()
        {
            var repository = new Repository();
            var provider = new ServiceCollection().AddLogging().AddSingleton<ITimeWindowRepository>(repository)
                .AddTimeWindowDefaults().BuildServiceProvider();
            var service = provider.GetRequiredService<ITimeWindowEvaluationService>();

            var none = await service.EvaluateAsync(TimeWindowType.BusinessHours, Local(11, 9));
            Assert.False(none.IsAvailable);

            repository.Windows.Add(new TimeWindowEntity { IsActive = false, Schedules = { Daily("00:00:00", "23:59:59") } });
            repository.Windows.Add(new TimeWindowEntity { Schedules = { Daily("08:00:00", "17:00:00") } });

            var inside = await service.EvaluateAsync(TimeWindowType.BusinessHours, Local(11, 9));
            Assert.True(inside.IsAvailable && inside.Value);

            var outside = await service.EvaluateAsync(TimeWindowType.BusinessHours, Local(11, 18));
            Assert.True(outside.IsAvailable);
            Assert.False(outside.Value);
        }

        [Fact]
        public void Daily_BoundsAreInclusive_DateRangeApplies_AndMidnightCrossingNeverMatches()
        {
            var schedule = Daily("08:00:00", "17:00:00");
            Assert.True(Schedules.IsWithinSchedule(schedule, TimeWindowTimeZone.Local, Local(11, 8)));
            Assert.True(Schedules.IsWithinSchedule(schedule, TimeWindowTimeZone.Local, Local(11, 17)));
            Assert.False(Schedules.IsWithinSchedule(schedule, TimeWindowTimeZone.Local, Local(11, 17, 1)));

            schedule.StartDate = new DateTime(2024, 3, 12);
            Assert.False(Schedules.IsWithinSchedule(schedule, TimeWindowTimeZone.Local, Local(11, 9)));

            // Start and end are compared on the same day, so 22:00-02:00 matches neither side of midnight.
            var overnight = Daily("22:00:00", "02:00:00");
            Assert.False(Schedules.IsWithinSchedule(overnight, TimeWindowTimeZone.Local, Local(11, 23)));
            Assert.False(Schedules.IsWithinSchedule(overnight, TimeWindowTimeZone.Local, Local(12, 1)));
        }

        [Fact]
        public void ServerTimeZone_ComparesAgainstUtcClock()
        {
            var schedule = Daily("08:00:00", "17:00:00");
            var utcNine = new DateTime(2024, 3, 11, 9, 0, 0, DateTimeKind.Utc);
            var utcSeven = new DateTime(2024, 3, 11, 7, 0, 0, DateTimeKind.Utc);

            Assert.True(Schedules.IsWithinSchedule(schedule, TimeWindowTimeZone.Server, utcNine));
            Assert.False(Schedules.IsWithinSchedule(schedule, TimeWindowTimeZone.Server, utcSeven));
        }

        [Fact]
        public void Weekly_MatchesListedDaysOnly()
        {
            // 2024-03-11 is a Monday.
            var schedule = new WeeklySchedule
            {
                StartDate = new DateTime(2024, 3, 1), StartTime = "08:00:00", EndTime = "17:00:00",
                FrequencyInterval = { DayOfWeek.Monday, DayOfWeek.Wednesday }
            };

            Assert.True(Schedules.IsWithinSchedule(schedule, TimeWindowTimeZone.Local, Local(11, 9)));
            Assert.False(Schedules.IsWithinSchedule(schedule, TimeWindowTimeZone.Local, Local(12, 9)));
            Assert.True(Schedules.IsWithinSchedule(schedule, TimeWindowTimeZone.Server,
                new DateTime(2024, 3, 13, 9, 0, 0, DateTimeKind.Utc)));
        }

        [Fact]
        public void Once_SpansFromStartDateTimeToEndDateTime()
        {
            var schedule = new OnceSchedule
            {
                StartDate = new DateTime(2024, 3, 10), StartTime = "20:00:00",
                EndDate = new DateTime(2024, 3, 12), EndTime = "06:00:00"
            };

            Assert.True(Schedules.IsWithinSchedule(schedule, TimeWindowTimeZone.Local, Local(11, 3)));
            Assert.False(Schedules.IsWithinSchedule(schedule, TimeWindowTimeZone.Local, Local(10, 19)));
            Assert.False(Schedules.IsWithinSchedule(schedule, TimeWindowTimeZone.Local, Local(12, 7)));
        }

        [Fact]
        public void ScheduleWhoseTypeDisagreesWithItsFrequency_IsNeverActive()
        {
            var mismatched = Daily("00:00:00", "23:59:59");
            mismatched.FrequencyType = FrequencyType.Weekly;

            Assert.False(Schedules.IsWithinSchedule(mismatched, TimeWindowTimeZone.Local, Local(11, 9)));
            Assert.False(Schedules.IsWithinSchedule(new BaseSchedule(FrequencyType.Monthly), TimeWindowTimeZone.Local, Local(11, 9)));
        }
    }
}
