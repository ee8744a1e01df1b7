/*
 * Business-layer contract for the settings of a profile group, returned either as model records or
 * as a string-to-string dictionary, saved one at a time and deleted per group id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Business
{
    public interface IProfileGroupSettingBusiness
    {
        Task<ProfileGroupSettingModel[]> SelectAllProfileGroupSettingsAsync(string profileGroupId);

        Task<IDictionary<string, string>> GetProfileSettingsAsync(string profileGroupId);

        Task<bool> SaveProfileGroupSettingsBusinessAsync(ProfileGroupSettingModel profileGroupSettingsModel);

        Task<bool> DeletePgSettingByPgIdAsync(string profileGroupId);
    }
}
