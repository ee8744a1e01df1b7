using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.TimeWindow.Entities;
using LanvaRen.UEM.TimeWindow.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using DayOfWeek = LanvaRen.UEM.TimeWindow.Entities.DayOfWeek;

namespace Agent.Tests.LanvaRenUEMTimeWindow
{
    public class TimeWindowJsonTests
    {
        [Fact]
        public void DeviceTimeWindow_ReadsServerPayload_WithScheduleSubtypesAndFallbacks()
        {
            const string json = @"[{""uuid"":""6f1c2a4e-0000-4000-8000-000000000001"",""version"":""3"",""type"":""MAINTENANCE_HOURS"",
                ""time_zone"":""SOMEWHERE"",""is_active"":true,""schedules"":[
                {""frequency_type"":""WEEKLY"",""start_date"":""2024-03-01T00:00:00"",""start_time"":""08:00:00"",""end_time"":""17:00:00"",""frequency_interval"":[""Monday"",""Friday""]},
                {""frequency_type"":""DAILY"",""start_date"":""2024-03-01T00:00:00"",""start_time"":""22:00:00"",""end_time"":""23:00:00""},
                {""frequency_type"":""MONTHLY"",""start_date"":""2024-03-01T00:00:00""}]}]";

            var window = JsonConvert.DeserializeObject<ICollection<DeviceTimeWindow>>(json).Single();

            Assert.Equal(TimeWindowType.MaintenanceHours, window.Type);
            Assert.Equal(TimeWindowTimeZone.Unknown, window.TimeZone);
            var schedules = window.Schedules.ToList();
            var weekly = Assert.IsType<WeeklySchedule>(schedules[0]);
            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Friday }, weekly.FrequencyInterval);
            Assert.IsType<DailySchedule>(schedules[1]);
            Assert.Equal("22:00:00", schedules[1].StartTime);
            Assert.Equal(typeof(BaseSchedule), schedules[2].GetType());
        }

        [Fact]
        public void StoredSchedules_RoundTripToTheirOwnTypes()
        {
            ICollection<BaseSchedule> schedules = new List<BaseSchedule>
            {
                new OnceSchedule { StartTime = "01:00:00" },
                new WeeklySchedule { FrequencyInterval = { DayOfWeek.Sunday } }
            };

            var json = JsonConvert.SerializeObject(schedules);
            Assert.Equal("ONCE", (string)JArray.Parse(json)[0]["frequency_type"]);

            var back = JsonConvert.DeserializeObject<ICollection<BaseSchedule>>(json).ToList();
            Assert.Equal("01:00:00", Assert.IsType<OnceSchedule>(back[0]).StartTime);
            Assert.Equal(DayOfWeek.Sunday, Assert.IsType<WeeklySchedule>(back[1]).FrequencyInterval.Single());
        }

        [Fact]
        public void TimeWindowStatus_ReportsWireNames()
        {
            var status = new DeviceTimeWindow { Version = "2" }.ToTimeWindowStatus();
            var json = JObject.FromObject(status);

            Assert.Equal("UP_TO_DATE", (string)json["status"]);
            Assert.Equal("2", (string)json["version"]);
            Assert.NotNull(json["uuid"]);
        }

        [Fact]
        public void GetEnumMember_MatchesWireNameIgnoringCase_AndFallsBackToDefault()
        {
            Assert.Equal(TimeWindowType.BusinessHours, "business_hours".GetEnumMember<TimeWindowType>());
            Assert.Equal(TimeWindowType.Unknown, "NIGHT".GetEnumMember<TimeWindowType>());
            Assert.Equal("MAINTENANCE_HOURS", TimeWindowType.MaintenanceHours.GetEnumMemberName());
        }
    }
}
