/*
 * Looks up the active user's SID, loads that user's profiles together with their groups, and
 * encodes each profile as its own headered record. The records are concatenated without any outer
 * header. When no profiles exist, a dummy profile with a random GUID and no groups is encoded
 * instead, so the sample is never empty on the success path. Profile and ProfileGroup are internal
 * carriers that hold only the fields the encoder reads.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.AgentHandler.Common;
using Microsoft.Extensions.Logging;
using Core.Business;
using Core.Model;
using VELVEREN.Win32.Utilities.GenericHelper;
using JsonException = Newtonsoft.Json.JsonException;

namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    /// <summary>
    /// Class which prepare Sample for Profile List
    /// </summary>
    public class ProfileListSample : IInterrogatorSample
    {
        private readonly IProfilexBusiness profilexBusiness;
        private readonly IProfileGroupBusiness profileGroupBusiness;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly ILogger < ProfileListSample > logger;

        /// <inheritdoc />
        public object SampleObject
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileListSample"/> class.
        /// </summary>
        /// <param name="profilexBusiness">profile business</param>
        /// <param name="profileGroupBusiness">profile group business</param>
        /// <param name="userMapBusiness">user map business</param>
        /// <param name="logger">logger instance</param>
        public ProfileListSample(IProfilexBusiness profilexBusiness, IProfileGroupBusiness profileGroupBusiness, IUserMapBusiness userMapBusiness, ILogger < ProfileListSample > logger)
        {
            this.profileGroupBusiness = profileGroupBusiness;
            this.userMapBusiness = userMapBusiness;
            this.profilexBusiness = profilexBusiness;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task < SampleMessageEntity > PrepareSamplesAsync()
        {
            SampleMessageEntity sampleMessage = new SampleMessageEntity();
            try
            {
                // The SID scopes the profile query to the active user.
                string sid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
                var profileSample = new List < byte >();
                var profiles = await GetAllProfilesAsync(sid).ConfigureAwait(false);
                foreach(var profile in profiles)
                {
                    var profileSampleBytes = GetProfileSample(profile);
                    if(profileSampleBytes != null)
                    {
                        profileSample.AddRange(profileSampleBytes);
                    }
                }

                // No outer header is added here because GetProfileSample already wraps each
                // profile in its own header.
                sampleMessage.SampleMessage = profileSample.ToArray();
            }
            catch(Exception ex)
            {
                sampleMessage.SampleMessage = Array.Empty<byte>();
                logger.LogError(ex, "PrepareSamplesAsync");
            }

            return sampleMessage;
        }

        private async Task < IEnumerable < Profile >> GetAllProfilesAsync(string userSid)
        {
            var profilesxdb = await profilexBusiness.SelectAllProfilexAsync(userSid).ConfigureAwait(false);
            // The result array is sized to the query result, so every slot is filled by the loop
            // below.
            var profiles = new Profile[profilesxdb.Length];
            var profileIndex = 0;
            foreach(var profilex in profilesxdb)
            {
                profiles[profileIndex] = new Profile
                {
                    Name = profilex.Name,
                    Udid = profilex.UniqueId
                };
                // Groups are fetched with one query per profile, keyed by that profile's
                // CompositeKey.
                var profileGroups = await profileGroupBusiness.SelectProfileGroupsAsync(profilex.CompositeKey).ConfigureAwait(false);
                var profileGroupxx = new ProfileGroup[profileGroups.Length];
                var group = 0;
                foreach(var profileGroup in profileGroups)
                {
                    profileGroupxx[group++] = new ProfileGroup
                    {
                        Type = profileGroup.Type,
                        Udid = profileGroup.Id
                    };
                }

                // profileIndex is incremented only here, after the groups are attached, so both
                // uses of profiles[profileIndex] refer to the same profile.
                profiles[profileIndex++].ProfileGroup = profileGroupxx;
            }

            // The dummy keeps the sample non-empty; its random Udid differs on every call.
            if(!profiles.Any())
            {
                profiles = new Profile[1];
                profiles[0] = new Profile
                {
                    Name = "DummyForEmptySample",
                    Udid = Guid.NewGuid().ToString(),
                    ProfileGroup = Array.Empty<ProfileGroup>()
                };
                logger.LogDebug("No profiles found, sending dummy profile in samples.");
            }

            return profiles;
        }

        /// <summary>
        /// Fixed part layout is a 4-byte type 0 and a 4-byte subtype 1, then seven shorts: the name
        /// length twice, the id length twice, the type length, flags and the group count. That is
        /// 22 bytes, followed by the name twice, the id twice and "organization". For a name of
        /// "Office" and a 36-character GUID, the profile part is 22+6+6+36+36+12 = 118 bytes before
        /// any groups.
        /// </summary>
        private IEnumerable < byte > GetProfileSample(Profile profile)
        {
            // PAYLOADPROFILESAMPLE = 0
            // PROFILESAMPLE = 1
            // PAYLOADGROUPSAMPLE = 2
            logger.LogDebug("Preparing Sample for {name}", profile.Name);
            var byteData = new List < byte >();
            byte[] sampleType = BitConverter.GetBytes(0);
            byte[] sampleSubType = BitConverter.GetBytes(1);
            string name = profile.Name;
            // Lengths are the UTF-8 byte counts of the encoded data, cast to short.
            byte[] nameData = Encoding.UTF8.GetBytes(name);
            byte[] nameLength = BitConverter.GetBytes((short)nameData.Length);
            string name1 = profile.Name;
            byte[] name1Data = Encoding.UTF8.GetBytes(name1);
            byte[] name1Length = BitConverter.GetBytes((short)name1Data.Length);
            string id = profile.Udid;
            byte[] idData = Encoding.UTF8.GetBytes(id);
            byte[] idLength = BitConverter.GetBytes((short)idData.Length);
            string id1 = profile.Udid;
            byte[] id1Data = Encoding.UTF8.GetBytes(id1);
            byte[] id1Length = BitConverter.GetBytes((short)id1Data.Length);
            string type = "organization";
            // Character count is used here, which equals the UTF-8 byte count of 12 only because
            // this literal is ASCII.
            byte[] typeLength = BitConverter.GetBytes((short)type.Length);
            byte[] typeData = Encoding.UTF8.GetBytes(type);
            byte[] flags = BitConverter.GetBytes((short)0);
            // The group count lets the receiver know how many group blocks follow the fixed part.
            byte[] payloadsCount = BitConverter.GetBytes((short)profile.ProfileGroup.Length);
            byteData.AddRange(sampleType);
            byteData.AddRange(sampleSubType);
            byteData.AddRange(nameLength);
            byteData.AddRange(name1Length);
            byteData.AddRange(idLength);
            byteData.AddRange(id1Length);
            byteData.AddRange(typeLength);
            byteData.AddRange(flags);
            byteData.AddRange(payloadsCount);
            byteData.AddRange(nameData);
            byteData.AddRange(name1Data);
            byteData.AddRange(idData);
            byteData.AddRange(id1Data);
            byteData.AddRange(typeData);
            // Each group block holds six 2-byte lengths and a 4-byte flags field, 16 bytes in all,
            // then its data. The data order is name, name, group id, "organization", group type
            // and group id, matching the order of the lengths.
            foreach(var payload in profile.ProfileGroup)
            {
                // Group blocks repeat the owning profile's name, not any name belonging to the
                // group.
                string name2 = profile.Name;
                byte[] name2Data = Encoding.UTF8.GetBytes(name2);
                byte[] name2Length = BitConverter.GetBytes((short)name2Data.Length);
                string name3 = profile.Name;
                byte[] name3Data = Encoding.UTF8.GetBytes(name3);
                byte[] name3Length = BitConverter.GetBytes((short)name3Data.Length);
                string id2 = payload.Udid;
                byte[] id2Data = Encoding.UTF8.GetBytes(id2);
                byte[] id2Length = BitConverter.GetBytes((short)id2Data.Length);
                string id3 = payload.Udid;
                byte[] id3Data = Encoding.UTF8.GetBytes(id3);
                byte[] id3Length = BitConverter.GetBytes((short)id3Data.Length);
                string type1 = "organization";
                byte[] type3Length = BitConverter.GetBytes((short)type1.Length);
                byte[] type1Data = Encoding.UTF8.GetBytes(type1);
                string type2 = payload.Type;
                byte[] type2Data = Encoding.UTF8.GetBytes(type2);
                byte[] type2Length = BitConverter.GetBytes((short)type2Data.Length);
                // Unlike the profile-level flags, which are a short, this flags field is a 4-byte
                // int.
                byte[] flags2 = BitConverter.GetBytes(0);
                byteData.AddRange(name2Length);
                byteData.AddRange(name3Length);
                byteData.AddRange(id2Length);
                byteData.AddRange(type3Length);
                byteData.AddRange(type2Length);
                byteData.AddRange(id3Length);
                byteData.AddRange(flags2);
                byteData.AddRange(name2Data);
                byteData.AddRange(name3Data);
                byteData.AddRange(id2Data);
                byteData.AddRange(type1Data);
                byteData.AddRange(type2Data);
                byteData.AddRange(id3Data);
            }

            // Each profile gets its own ProfileListSample header, which is why PrepareSamplesAsync
            // only concatenates the results.
            return Utility.AddHeaderToSample(byteData, InterrogatorEnumerations.ProfileListSample);
        }
    }

    /// <summary>
    /// Class representing profile, not intended to reuse in any other class
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class Profile
    {
        /// <summary>
        /// Gets or sets id
        /// </summary>
        public string Udid
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets name of the profile
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets profile group
        /// </summary>
        public ProfileGroup[] ProfileGroup
        {
            get;
            set;
        }

        /// <summary>
        /// Gets profile version, scid version is something like this &lt;Profile Name&gt;/V_1, this takes care of extracting the version number
        /// This function is required as server calling GetProfileDetail API with earlier version will fail
        /// </summary>
        public int Verison
        {

            // Split takes the whole "/V_" string as the separator, so the last fragment is
            // parsed. "Office/V_3" gives 3. A non-numeric tail yields 0, and a name without this
            // suffix yields 1.
            get
            {
                var versionContainer = Name.Split(new[] { "/V_" }, StringSplitOptions.None);
                if(versionContainer.Length > 1)
                {
                    int.TryParse(versionContainer[versionContainer.Length - 1], out var version);
                    return version;
                }

                return 1;
            }
        }
    }

    /// <summary>
    /// Class representing policy under a profile
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class ProfileGroup
    {
        /// <summary>
        /// Gets or sets payload type
        /// </summary>
        public string Type
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets payload Id
        /// </summary>
        public string Udid
        {
            get;
            set;
        }
    }
}
