/*
 * Saves profile status models to the registry, deletes them by profile UUID and loads all of them
 * back as a list.
 */
using System;
using System.Collections.Generic;
using VELVEREN.Win32.Agent.Entity.Profiles;

namespace VELVEREN.Win32.Utilities.RegistryManager
{
    public interface IProfileStatusRegistryManager
    {
        void SaveProfileStatusInRegistry(List<ProfileStatusModel> profileStatuses);
        void DeleteProfileStatusesFromRegistry(List<Guid> profileUuids);
        List<ProfileStatusModel> LoadAllStatusesFromRegistry();
    }
}
