using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.AgentCore
{
    public class ProfileStoreTests
    {
        private readonly ProfilexStore profiles = new ProfilexStore();
        private readonly GroupStore groups = new GroupStore();
        private readonly SettingStore settings = new SettingStore();
        private readonly ProfileGroupSettingBusiness settingBusiness;
        private readonly ProfileGroupBusiness groupBusiness;
        private readonly ProfilexBusiness profilexBusiness;

        public ProfileStoreTests()
        {
            settingBusiness = new ProfileGroupSettingBusiness(settings);
            groupBusiness = new ProfileGroupBusiness(groups, settingBusiness, NullLogger<ProfileGroupBusiness>.Instance);
            profilexBusiness = new ProfilexBusiness(profiles, groupBusiness, NullLogger<ProfilexBusiness>.Instance);
            Add("u1", "Device", null, "g1", "g2");
            Add("u2", "User", "S-1-5-21-7", "g3");
        }

        private void Add(string uniqueId, string context, string sid, params string[] groupIds)
        {
            var profile = new ProfilexModel { UniqueId = uniqueId, ProfileContext = context };
            profile.SetUserSidIfUserContextProfileOrDefault(sid);
            profiles.Items.Add(profile);
            foreach (var groupId in groupIds)
            {
                groups.Items.Add(new ProfileGroupModel { Id = groupId, ProfileId = profile.CompositeKey });
                settings.Items.Add(new ProfileGroupSettingModel { Id = groupId + "-s", ProfileGroupId = groupId, Name = "n", Value = "v" });
            }
        }

        [Fact]
        public async Task DeletingAProfileRemovesItsGroupsAndTheirSettingsOnly()
        {
            Assert.True(await profilexBusiness.DeleteProfilexByUdidAsync("u1", "S-1-5-18"));

            Assert.Equal(new[] { "u2" }, profiles.Items.Select(p => p.UniqueId));
            Assert.Equal(new[] { "g3" }, groups.Items.Select(g => g.Id));
            Assert.Equal(new[] { "g3" }, settings.Items.Select(s => s.ProfileGroupId));
        }

        [Fact]
        public async Task DeletingAnUnknownProfileReportsFalseAndLeavesTheStore()
        {
            Assert.False(await profilexBusiness.DeleteProfilexByUdidAsync("u1", "S-1-5-21-7"));

            Assert.Equal(2, profiles.Items.Count);
            Assert.Equal(3, groups.Items.Count);
        }

        [Fact]
        public async Task DeleteAllGoesOnPastAFailedGroupDeleteAndReportsFalse()
        {
            groups.FailFor.Add("u1_S-1-5-18");

            Assert.False(await profilexBusiness.DeleteAllProfilesAsync());

            Assert.Empty(profiles.Items);
            Assert.Equal(new[] { "g1", "g2" }, groups.Items.Select(g => g.Id));
        }

        [Fact]
        public async Task GroupDeleteTakesItsSettingsOnlyWhenAskedTo()
        {
            Assert.True(await groupBusiness.DeleteProfileGroupByProfileGroupIdAsync("g1", deleteChild: false));
            Assert.True(await groupBusiness.DeleteProfileGroupByProfileGroupIdAsync("g2"));

            Assert.Equal(new[] { "g3" }, groups.Items.Select(g => g.Id));
            Assert.Equal(new[] { "g1", "g3" }, settings.Items.Select(s => s.ProfileGroupId));
        }

        [Fact]
        public async Task GroupSettingsFlattenWithTheFirstOfADuplicateName()
        {
            settings.Items.Add(new ProfileGroupSettingModel { ProfileGroupId = "g1", Name = "n", Value = "later" });
            settings.Items.Add(new ProfileGroupSettingModel { ProfileGroupId = "g1", Name = "m", Value = "w" });

            var flat = await settingBusiness.GetProfileSettingsAsync("g1");

            Assert.Equal("v", flat["n"]);
            Assert.Equal("w", flat["m"]);
            Assert.Equal(2, flat.Count);
        }

        private sealed class ProfilexStore : IProfilexProvider
        {
            public readonly List<ProfilexModel> Items = new List<ProfilexModel>();

            public Task<ProfilexModel> SelectProfileByUdidAsync(string profilexUdid, string userSid) =>
                Task.FromResult(Items.FirstOrDefault(p => p.UniqueId == profilexUdid && p.UserSid == userSid));

            public Task<bool> DeleteProfilexByUdidAsync(string profileUdid, string userSid) =>
                Task.FromResult(Items.RemoveAll(p => p.UniqueId == profileUdid && p.UserSid == userSid) > 0);

            public Task<IEnumerable<ProfilexModel>> GetAllProfilesAsyncForAllUsersAsync() =>
                Task.FromResult<IEnumerable<ProfilexModel>>(Items.ToList());

            public Task<bool> SaveProfilexAsync(ProfilexModel profilexModelModel) => throw new NotSupportedException();
            public Task<bool> SaveProfilexAsync(IList<ProfilexModel> models) => throw new NotSupportedException();
            public Task<bool> DeleteProfilexAsync(string profilexModelId, string userSid) => throw new NotSupportedException();
            public Task<ProfilexModel> SelectProfileGroupAsync(string profilexModelId, string userSid) => throw new NotSupportedException();
            public Task<ProfilexModel> SelectProfileByUuidAsync(string profileUuid, string userSid) => throw new NotSupportedException();
            public Task<ProfilexModel[]> SelectAllProfilexAsync(string userSid, bool loadOnlyDeviceProfiles = false) => throw new NotSupportedException();
            public Task<bool> UpdateProfileUserIdAsync(string oldUserId, string newUserId, string newUserSid) => throw new NotSupportedException();
        }

        private sealed class GroupStore : IProfileGroupProvider
        {
            public readonly List<ProfileGroupModel> Items = new List<ProfileGroupModel>();
            public readonly HashSet<string> FailFor = new HashSet<string>();

            public Task<ProfileGroupModel[]> SelectProfileGroupsAsync(string profileId) =>
                Task.FromResult(Items.Where(g => g.ProfileId == profileId).ToArray());

            public Task<bool> DeleteProfileGroupByProfileIdAsync(string profileId) =>
                Task.FromResult(!FailFor.Contains(profileId) && Items.RemoveAll(g => g.ProfileId == profileId) >= 0);

            public Task<bool> DeleteProfileGroupAsync(string profileGroupId) =>
                Task.FromResult(Items.RemoveAll(g => g.Id == profileGroupId) > 0);

            public Task<bool> SaveProfileGroupAsync(ProfileGroupModel profileGroupModel) => throw new NotSupportedException();
            public Task<bool> SaveProfileGroupAsync(IList<ProfileGroupModel> models) => throw new NotSupportedException();
            public Task<ProfileGroupModel> SelectProfileGroupAsync(string profileGroupId) => throw new NotSupportedException();
            public Task<ProfileGroupModel[]> SelectProfileGroupsByTypeAsync(string profileType) => throw new NotSupportedException();
            public Task<bool> UpdateProfileGroupUserIdAsync(string oldUserId, string newUserI) => throw new NotSupportedException();
            public Task<bool> UpdateProfileContextAsync() => throw new NotSupportedException();
        }

        private sealed class SettingStore : IProfileGroupSettingProvider
        {
            public readonly List<ProfileGroupSettingModel> Items = new List<ProfileGroupSettingModel>();

            public Task<bool> DeletePgSettingByPgIdAsync(string profileGroupId) =>
                Task.FromResult(Items.RemoveAll(s => s.ProfileGroupId == profileGroupId) > 0);

            public Task<ProfileGroupSettingModel[]> SelectProfileGroupSettingByPgIdAsync(string profileGroupSettingModelId) =>
                Task.FromResult(Items.Where(s => s.ProfileGroupId == profileGroupSettingModelId).ToArray());

            public Task<bool> SaveProfileGroupSettingAsync(ProfileGroupSettingModel profileGroupSettingModel) => throw new NotSupportedException();
            public Task<bool> SaveProfileGroupSettingAsync(IList<ProfileGroupSettingModel> models) => throw new NotSupportedException();
            public Task<bool> DeleteProfileGroupSettingAsync(string profileGroupSettingId) => throw new NotSupportedException();
            public Task<ProfileGroupSettingModel> SelectProfileGroupSettingAsync(string profileGroupSettingModelId) => throw new NotSupportedException();
        }
    }
}
