using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.AgentCore
{
    public class ProvisioningTests
    {
        [Fact]
        public async Task PackageReadFailureGivesNullWhileSaveFailureReachesTheCaller()
        {
            var business = new ProductProvisionBusiness(new BrokenPackageStore(), NullLogger<ProductProvisionBusiness>.Instance);

            Assert.Null(await business.GetAllPackagesAsync());
            await Assert.ThrowsAsync<InvalidOperationException>(() => business.SaveProductProvisionPackageAsync(new ProductProvisionModel()));
        }

        [Fact]
        public async Task NullScheduleIsRefusedBeforeStorage()
        {
            var business = new DsmTaskSchedulerBusiness(new ScheduleStore());

            await Assert.ThrowsAsync<ArgumentNullException>(() => business.AddOrUpdateAsync(null));
            Assert.True(await business.AddOrUpdateAsync(new DsmTaskSchedulerModel { ScheduleId = "s" }));
        }

        private sealed class BrokenPackageStore : IProductProvisionProvider
        {
            public Task<List<ProductProvisionModel>> GetProductProvisionModelsAsync() => throw new InvalidOperationException("store");
            public Task<bool> SaveProductProvisionPackageAsync(ProductProvisionModel profileGroupModel) => throw new InvalidOperationException("store");
            public Task<bool> SaveProductProvisionPackageAsync(IList<ProductProvisionModel> profileGroupModels) => throw new NotSupportedException();
        }

        private sealed class ScheduleStore : IDsmTaskScheduleProvider
        {
            public Task<bool> AddOrUpdateAsync(DsmTaskSchedulerModel schedulerModel) => Task.FromResult(schedulerModel.ScheduleId != null);
            public Task<DsmTaskSchedulerModel> GetAsync(string scheduleId, string scheduleMessageTypeName) => throw new NotSupportedException();
            public Task<IEnumerable<DsmTaskSchedulerModel>> GetAllAsync() => throw new NotSupportedException();
            public Task<bool> DeleteAsync(string scheduleId, string scheduleMessageTypeName) => throw new NotSupportedException();
            public Task<bool> DeleteAsync(string scheduleId) => throw new NotSupportedException();
            public Task<bool> SaveAsync(ICollection<DsmTaskSchedulerModel> schedulerModels) => throw new NotSupportedException();
        }
    }
}
