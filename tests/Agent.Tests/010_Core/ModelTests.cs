using System;
using Core.Model;
using LiteDB;
using Xunit;

namespace Agent.Tests.AgentCore
{
    public class ModelTests
    {
        [Fact]
        public void ProfileSidFollowsItsContextAndKeysTheProfile()
        {
            var device = new ProfilexModel { UniqueId = "p", ProfileContext = "device" };
            var blank = new ProfilexModel { UniqueId = "p", ProfileContext = " " };
            var user = new ProfilexModel { UniqueId = "p", ProfileContext = "User" };
            device.SetUserSidIfUserContextProfileOrDefault("S-1-5-21-9");
            blank.SetUserSidIfUserContextProfileOrDefault("S-1-5-21-9");
            user.SetUserSidIfUserContextProfileOrDefault(null);

            Assert.Equal("p_S-1-5-18", device.CompositeKey);
            Assert.Equal("p_S-1-5-18", blank.CompositeKey);
            Assert.Throws<ArgumentException>(() => user.CompositeKey);
        }

        [Fact]
        public void SensorKeysJoinUuidAndSidAndRefuseBlanks()
        {
            Assert.Equal("abc_S-1-5-18", new CustomQueryDetailModel { Uuid = "abc", UserSid = "S-1-5-18" }.CompositeKey);
            Assert.Equal("a1_S-1", new DeviceSensorValueModel { AttributeUuid = "a1", UserSid = "S-1" }.CompositeKey);
            Assert.Throws<ArgumentException>(() => new CustomQueryDetailModel { UserSid = "S-1-5-18" }.CompositeKey);
        }

        [Fact]
        public void BaselineSessionRulesFollowTheInstalledVersions()
        {
            var upgraded = new BaselineStatusModel { BaselineVersion = 3, InstalledInUserSession = false, UserSessionInstalledVersion = 2 };
            var unknownSession = new BaselineStatusModel { BaselineVersion = 3, InstalledInUserSession = null, UserSessionInstalledVersion = 2 };
            var removed = new BaselineStatusModel { Status = Status.CONFIRMED_REMOVAL, InstalledInUserSession = false };
            var machineOnly = new BaselineStatusModel { BaselineVersion = 3, InstalledInUserSession = false, UserSessionInstalledVersion = 0, HasUserPolicies = false };

            Assert.True(upgraded.IsBaselineUpgradedInNoUserSession());
            Assert.False(unknownSession.IsBaselineUpgradedInNoUserSession());
            Assert.True(removed.IsBaselineRemovedInNoUserSession());
            Assert.False(upgraded.IsBaselineRemovedInNoUserSession());
            Assert.True(machineOnly.IsBaselineWithOnlyMachinePoliciesInstalledInNoUserSession());
            Assert.False(upgraded.IsBaselineWithOnlyMachinePoliciesInstalledInNoUserSession());
        }

        [Fact]
        public void BaselinesAreEqualByTheirUniqueKey()
        {
            var a = new BaselineStatusModel { BaselineUniqueKey = "k", Name = "a" };

            Assert.True(a.Equals(new BaselineStatusModel { BaselineUniqueKey = "k", Name = "b" }));
            Assert.False(a.Equals(new BaselineStatusModel { BaselineUniqueKey = "j" }));
            Assert.False(a.Equals((BaselineStatusModel)null));
        }

        [Fact]
        public void JoinedModelsKeepTheirStorageKey()
        {
            var mapper = new BsonMapper();

            Assert.Equal("s1", mapper.ToDocument(new DsmTaskSchedulerModel { ScheduleId = "s1", SchedulerId = "x" })["_id"].AsString);
            Assert.Equal("g1", mapper.ToDocument(new ProfileGroupModel { Id = "g1", ProfileGroupID = "x" })["_id"].AsString);
            Assert.Equal(7, mapper.ToDocument(new FileAndActionModel { ProductId = 7, FilesAndActionId = 9 })["_id"].AsInt32);
            Assert.Equal("a", mapper.ToDocument(new AppMetadataModel { Id = 1, ApplicationUuId = "a", AppPackageId = "x" })["ApplicationUuId"].AsString);
            Assert.Equal(5, mapper.ToDocument(new ProductProvisionModel { Id = "p", PackageId = 5 })["PackageId"].AsInt32);
        }
    }
}
