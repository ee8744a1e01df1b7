using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using EvviNo.Hub.SfdAgent.TimeWindow;
using EvviNo.Hub.SfdAgent.TimeWindow.Model;
using Xunit;

namespace Agent.Tests.SfdTimeWindow
{
    /// <summary>
    /// Deployment schedules as the policy carries them, and the window rules the agent applies.
    /// </summary>
    public class TimeWindowValidatorTests
    {
        private static Schedule Parse(string frequency, int interval, string byDay, string windows = "[{\"start_time\":\"22:00\",\"duration_in_minutes\":150}]") =>
            JsonSerializer.Deserialize<Schedule>(
                "{\"start_date\":\"2024-01-01\",\"time_zone\":\"utc\",\"actions\":[\"install\"]," +
                $"\"recurrence\":{{\"frequency\":\"{frequency}\",\"interval\":{interval}{(byDay == null ? "" : ",\"by_day\":" + byDay)}}}," +
                $"\"time_windows\":{windows}}}");

        private static DateTime Utc(int day, int hour, int minute) => new DateTime(2024, 1, day, hour, minute, 0, DateTimeKind.Utc);

        [Fact]
        public void DailyWindowOpensAtItsStartAndRunsPastMidnight()
        {
            var schedule = Parse("daily", 1, null);

            Assert.Equal(ActionKind.INSTALL, schedule.Actions[0]);
            Assert.Equal(22 * 60, schedule.TimeWindows[0].StartTimeInMinutes);
            Assert.Equal(TimeWindowResult.Closed, TimeWindowValidator.IsExecutionWindowOpen(schedule, Utc(3, 21, 59)));
            Assert.Equal(TimeWindowResult.Open, TimeWindowValidator.IsExecutionWindowOpen(schedule, Utc(3, 22, 0)));
            Assert.Equal(TimeWindowResult.Open, TimeWindowValidator.IsExecutionWindowOpen(schedule, Utc(4, 0, 20)));
            Assert.Equal(TimeWindowResult.Closed, TimeWindowValidator.IsExecutionWindowOpen(schedule, Utc(4, 0, 31)));
        }

        [Fact]
        public void WeeklyRecurrenceCountsWeeksFromTheStartDate()
        {
            var everyOtherMonday = Parse("weekly", 2, "[\"monday\"]");

            Assert.Equal(TimeWindowResult.Open, TimeWindowValidator.IsExecutionWindowOpen(everyOtherMonday, Utc(1, 22, 30)));
            Assert.Equal(TimeWindowResult.Closed, TimeWindowValidator.IsExecutionWindowOpen(everyOtherMonday, Utc(8, 22, 30)));
            Assert.Equal(TimeWindowResult.Open, TimeWindowValidator.IsExecutionWindowOpen(everyOtherMonday, Utc(15, 22, 30)));
            Assert.Equal(TimeWindowResult.Closed, TimeWindowValidator.IsExecutionWindowOpen(everyOtherMonday, Utc(16, 22, 30)));
        }

        [Fact]
        public void NextWindowStartIsReportedOnlyWithinTheCheckHorizon()
        {
            var schedule = Parse("daily", 1, null, "[{\"start_time\":\"00:05\",\"duration_in_minutes\":30},{\"start_time\":\"22:00\",\"duration_in_minutes\":60}]");

            Assert.Equal(Utc(3, 22, 0), TimeWindowValidator.GetNextWindowStart(schedule, Utc(3, 21, 55)));
            Assert.Equal(Utc(4, 0, 5), TimeWindowValidator.GetNextWindowStart(schedule, Utc(3, 23, 58)));
            Assert.Equal(Utc(3, 22, 10), TimeWindowValidator.GetNextWindowStart(schedule, Utc(3, 22, 10)));
            Assert.Null(TimeWindowValidator.GetNextWindowStart(schedule, Utc(3, 21, 0)));
        }

        [Fact]
        public void WindowStaysClosedAfterTheScheduleEndDate()
        {
            var schedule = JsonSerializer.Deserialize<Schedule>(
                "{\"start_date\":\"2024-01-01\",\"end_date\":\"2024-01-05\",\"time_zone\":\"utc\",\"actions\":[\"install\"]," +
                "\"recurrence\":{\"frequency\":\"daily\",\"interval\":1},\"time_windows\":[{\"start_time\":\"22:00\",\"duration_in_minutes\":150}]}");

            Assert.Equal(TimeWindowResult.Open, TimeWindowValidator.IsExecutionWindowOpen(schedule, Utc(5, 22, 30)));
            Assert.Equal(TimeWindowResult.Open, TimeWindowValidator.IsExecutionWindowOpen(schedule, Utc(6, 0, 20)));
            Assert.Equal(TimeWindowResult.Closed, TimeWindowValidator.IsExecutionWindowOpen(schedule, Utc(6, 22, 30)));
        }

        [Theory]
        [InlineData("tr-TR")]
        [InlineData("th-TH")]
        public void SchedulesReadBackAsWrittenUnderTheUsersCulture(string name)
        {
            var schedule = Parse("weekly", 1, "[\"friday\"]");
            schedule.EndDate = new DateTime(2024, 3, 1);
            schedule.Actions.Add(ActionKind.Configure);
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(name);
            try
            {
                var read = JsonSerializer.Deserialize<Schedule>(JsonSerializer.Serialize(schedule));

                Assert.Equal(new DateTime(2024, 1, 1), read.StartDate);
                Assert.Equal(new DateTime(2024, 3, 1), read.EndDate);
                Assert.Equal(DayOfWeek.Friday, Assert.Single(read.Recurrence.ByDay));
                Assert.Equal(new List<ActionKind> { ActionKind.INSTALL, ActionKind.Configure }, read.Actions);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void BrokenSchedulesAreReportedAsBroken()
        {
            Assert.Equal(TimeWindowResult.Broken, TimeWindowValidator.IsExecutionWindowOpen(Parse("weekly", 1, null), Utc(1, 22, 30)));
            Assert.Equal(TimeWindowResult.Broken, TimeWindowValidator.IsExecutionWindowOpen(Parse("daily", 0, null), Utc(1, 22, 30)));
            Assert.Equal(TimeWindowResult.Broken, TimeWindowValidator.IsExecutionWindowOpen(Parse("daily", 1000, null), Utc(1, 22, 30)));
            Assert.Equal(TimeWindowResult.Broken, TimeWindowValidator.IsExecutionWindowOpen(Parse("daily", 1, null, "[]"), Utc(1, 22, 30)));
            Assert.Null(TimeWindowValidator.GetNextWindowStart(null, Utc(1, 22, 30)));
        }

        [Fact]
        public void MalformedPolicyValuesAreRejected()
        {
            Assert.Throws<JsonException>(() => Parse("daily", 1, null, "[{\"start_time\":\"24:00\",\"duration_in_minutes\":30}]"));
            Assert.Throws<JsonException>(() => Parse("daily", 1, null, "[{\"start_time\":\"7pm\",\"duration_in_minutes\":30}]"));
            Assert.Throws<JsonException>(() => Parse("monthly", 1, null));
            Assert.Throws<JsonException>(() => Parse("weekly", 1, "[\"someday\"]"));
        }
    }
}
