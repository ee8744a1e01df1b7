/*
 * Business-layer contract for profile groups, looked up by profile id, by group type or by group
 * id, saved one at a time, and deleted by profile id or by group id.
 */
using System.Threading.Tasks;
using Core.Model;

namespace Core.Business
{
    public interface IProfileGroupBusiness
    {
        Task<ProfileGroupModel[]> SelectProfileGroupsAsync(string profileId);

        Task<ProfileGroupModel[]> SelectProfileGroupsByTypeAsync(string profileType);

        Task<ProfileGroupModel> SelectProfileGroupByIDAsync(string profileGroupId);

        Task<bool> SaveProfileGroupBusinessAsync(ProfileGroupModel profileGroupModel);

        /// <summary>
        /// Both delete methods take deleteChild, which is true unless the caller passes false.
        /// </summary>
        Task<bool> DeleteProfileGroupByProfileIdAsync(string profileId, bool deleteChild = true);

        Task<bool> DeleteProfileGroupByProfileGroupIdAsync(string profileGroupId, bool deleteChild = true);
    }
}
