/*
 * Business-layer contract for profiles. Lookups, listing and deletion by udid take a user SID;
 * saving a profile and deleting all profiles do not.
 */
using Core.Model;
using System.Threading.Tasks;

namespace Core.Business
{
    public interface IProfilexBusiness
    {
        Task<bool> SaveProfilexBusinessAsync(ProfilexModel profilexModel);

        Task<ProfilexModel[]> SelectAllProfilexAsync(string userSid);

        Task<ProfilexModel> SelectProfilexByUdidAsync(string profileUniqueKey, string userSid);

        Task<ProfilexModel> SelectProfilexByUuidAsync(string profileUuid, string userSid);

        Task<bool> DeleteProfilexByUdidAsync(string profileUdid, string userSid, bool deleteChild = true);

        Task<ProfilexModel> SelectProfilexBusinessAsync(string profileGroupId, string userSid);

        /// <summary>
        /// Moves profiles from one user to another; the new user is given by both id and SID, the
        /// old one by id only.
        /// </summary>
        Task<bool> UpdateProfileUserIdAsync(string oldUserId, string newUserId, string newUserSid);

        /// <summary>
        /// Takes no user, unlike the lookups and the udid delete above.
        /// </summary>
        Task<bool> DeleteAllProfilesAsync();
    }
}
