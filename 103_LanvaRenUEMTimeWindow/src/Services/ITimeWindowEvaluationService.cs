/*
 * Asynchronously evaluates one window type at an optional device time, which defaults to null.
 */
using System;
using System.Threading.Tasks;
using LanvaRen.UEM.TimeWindow.Entities;

namespace LanvaRen.UEM.TimeWindow.Services;

public interface ITimeWindowEvaluationService
{
    Task<TimeWindowEvaluationResult> EvaluateAsync(TimeWindowType type, DateTime? deviceTime = null);
}
