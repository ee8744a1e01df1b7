/*
 * Synchronously checks whether a local time falls inside a schedule for a given time zone.
 */
using System;
using LanvaRen.UEM.TimeWindow.Entities;

namespace LanvaRen.UEM.TimeWindow.Services;

public interface ITimeWindowScheduleEvaluationService
{
    bool IsWithinSchedule(BaseSchedule schedule, TimeWindowTimeZone timeZone, DateTime localTime);
}
