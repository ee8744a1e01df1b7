using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.TimeWindow.Entities;
using LanvaRen.UEM.TimeWindow.Repositories;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using EvviNo.Hub.Win32Agent.TimeWindow.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;
using TimeWindowEntity = LanvaRen.UEM.TimeWindow.Entities.TimeWindow;

namespace Agent.Tests.Win32AgentTimeWindow
{
    /// <summary>
    /// The workflow's "is the device in / not in its time window" choices, resolved by name as AddTimeWindow registers them.
    /// </summary>
    public class TimeWindowChoiceValueProviderTests
    {
        private sealed class Repository : ITimeWindowRepository
        {
            public ICollection<TimeWindowEntity> Windows = new List<TimeWindowEntity>();
            public Task<ICollection<TimeWindowEntity>> GetByTypeAsync(TimeWindowType timeWindowType) => Task.FromResult(Windows);
            public Task SaveAsync(ICollection<DeviceTimeWindow> timeWindows) => Task.CompletedTask;
            public Task DeleteAsync(ICollection<Guid> uuids) => Task.CompletedTask;
            public Task<ICollection<DeviceTimeWindow>> GetAllAsync() => Task.FromResult<ICollection<DeviceTimeWindow>>(new List<DeviceTimeWindow>());
        }

        private static readonly StepExecutionContext Context =
            new StepExecutionContext(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), "CheckTimeWindow", JValue.CreateNull(), Guid.NewGuid(), 60);

        private static (IChoiceValueProvider IsIn, IChoiceValueProvider IsNotIn) Resolve(Repository repository)
        {
            var services = new ServiceCollection().AddLogging().AddSingleton<ITimeWindowRepository>(repository);
            services.AddTimeWindow();
            var provider = services.BuildServiceProvider();
            return (provider.GetService<IChoiceValueProvider>("Device.IsInTimeWindow"), provider.GetService<IChoiceValueProvider>("Device.IsNotInTimeWindow"));
        }

        private static async Task<bool> Answer(IChoiceValueProvider provider) =>
            (await provider.GetValueAsync(Context, "BUSINESS_HOURS")).ToObject<TimeWindowEvaluationResult>().Value;

        private static TimeWindowEntity AllDay(DateTime startDate) => new TimeWindowEntity
        {
            Schedules = { new DailySchedule { StartDate = startDate, EndDate = DateTime.Today.AddYears(1), StartTime = "00:00:00", EndTime = "23:59:59" } }
        };

        [Fact]
        public async Task ChoiceProviders_ThroughRegistration_AnswerInsideOutsideAndWithoutWindows()
        {
            var repository = new Repository();
            var (isIn, isNotIn) = Resolve(repository);

            // Without a window of the type, neither choice holds the step back.
            Assert.True(await Answer(isIn));
            Assert.True(await Answer(isNotIn));

            repository.Windows.Add(AllDay(DateTime.Today.AddYears(-1)));
            Assert.True(await Answer(isIn));
            Assert.False(await Answer(isNotIn));

            repository.Windows.Clear();
            repository.Windows.Add(AllDay(DateTime.Today.AddMonths(1)));
            Assert.False(await Answer(isIn));
            Assert.True(await Answer(isNotIn));
        }

        [Fact]
        public async Task ChoiceProviders_RejectMissingArgumentsButAnswerFalseOnABlankType()
        {
            var (isIn, isNotIn) = Resolve(new Repository());

            await Assert.ThrowsAnyAsync<Exception>(() => isIn.GetValueAsync(Context));
            await Assert.ThrowsAnyAsync<Exception>(() => isNotIn.GetValueAsync(Context, null));

            // A blank type name fails inside the evaluation and gives "not available, false", even for
            // the "in" choice that lets a device without windows through.
            var result = (await isIn.GetValueAsync(Context, " ")).ToObject<TimeWindowEvaluationResult>();
            Assert.False(result.IsAvailable || result.Value);
        }
    }
}
