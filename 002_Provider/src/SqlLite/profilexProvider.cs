using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using Core.Model;
using VELVEREN.Win32.Utilities.WMI;
using LiteDB;
using Provider.Helpers;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;
using Storage.Common;
using Helper = Provider.Helpers.Helper;

namespace Provider.SqlLite
{
  /// <summary>
  /// Provider class for Profilex entities.
  /// </summary>
  public class ProfilexProvider
  {
    private readonly IHelper helper;
    private readonly ILogger<ProfilexProvider> logger;

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ProfilexProvider"/> class.
    /// </summary>
    /// <param name="helper">The agent databse helper dependency.</param>
    public ProfilexProvider(IHelper helper)
      : this(helper, Log.CreateLogger<ProfilexProvider>())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProfilexProvider"/> class.
    /// </summary>
    /// <param name="helper"> The agent databse helper dependency</param>
    /// <param name="logger"> The logger</param>
    public ProfilexProvider(IHelper helper, ILogger<ProfilexProvider> logger)
    {
      this.helper = helper;
      this.logger = logger;
    }

    #endregion Constructor

    #region Public Methods

    /// <summary>
    /// Save profileXModel
    /// </summary>
    /// <param name="profilexModel">The ProfilexModel that is to be saved.</param>
    /// <returns>The result of the save attempt True, if any entities were saved.</returns>
    public bool SaveProfilex(ProfilexModel profilexModel)
    {
      Storage.Common.Enforce.NotNull(profilexModel, nameof(profilexModel));

      var entityToSave = MapPOCOtoEntity(profilexModel);

      // Delete the existing profile, if any, with the same UID
      // We have decided there should only be one profile with a unique UID
      try
      {
        DeleteProfilexByUdid(entityToSave.uniqueId);
      }
      catch (Exception e)
      {
        logger.LogError(e, "Failed to delete profile with uniqueId {uid}", entityToSave.uniqueId);
      }

      Helpers.Helper.AgentDatabaseSemaphore.Wait();

      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(helper))
        {
          context.profilexes.AddOrUpdate(entityToSave);
          return context.SaveChanges() > 0;
        }
      }
      finally
      {
        Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    /// <summary>
    /// Deletes the Profile Group that matches the given Id.
    /// </summary>
    /// <param name="profilexModelId">The Id of the ProfilexModel to be deleted.</param>
    /// <returns>The result of the delete attempt True, if there ar ea successful number of deleted entities.</returns>
    public bool DeleteProfilex(string profilexModelId)
    {
      IQueryable<profilex> profilexEntities = null;

      Helpers.Helper.AgentDatabaseSemaphore.Wait();
      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(helper))
        {
          //Fetch the corresponding Profilex Entity from the db
          profilexEntities = context.profilexes
                    .Where(pex => pex.profileId == profilexModelId);
          // Delete all matching profilexEntities from the Db.
          foreach (var profilexToDelete in profilexEntities)
          {
            context.profilexes.Remove(profilexToDelete);
          }
          return context.SaveChanges() > 0;
        }
      }
      finally
      {
        Provider.Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    /// <summary>
    /// Deletes the Profile Group that matches the given profileUDID.
    /// </summary>
    /// <param name="profileUdid">The Id of the profile to be deleted.</param>
    /// <returns>The result of the delete attempt True, if there ar ea successful number of deleted entities.</returns>
    public bool DeleteProfilexByUdid(string profileUdid)
    {
      IQueryable<profilex> profilexEntities = null;

      Helpers.Helper.AgentDatabaseSemaphore.Wait();
      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(helper))
        {
          //Fetch the corresponding Profilex Entity from the db
          profilexEntities = context.profilexes
                    .Where(pex => pex.uniqueId == profileUdid);
          // Delete all matching profilexEntities from the Db.
          foreach (var profilexToDelete in profilexEntities)
          {
            context.profilexes.Remove(profilexToDelete);
          }
          return context.SaveChanges() > 0;
        }
      }
      finally
      {
        Provider.Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    /// <summary>
    /// Updates the user id for all profiles that match the given old user id.
    /// </summary>
    /// <param name="oldUserId">The old user id.</param>
    /// <param name="newUserId">The new user id.</param>
    /// <returns>The result of the update attempt True, if any entities were updated.</returns>
    public bool UpdateProfileUserId(string oldUserId, string newUserId)
    {
      IQueryable<profilex> profilexEntities = null;

      Helpers.Helper.AgentDatabaseSemaphore.Wait();
      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(helper))
        {
          //Fetch the corresponding Profilex Entity from the db
          profilexEntities = context.profilexes
                    .Where(profile => profile.UserID == oldUserId);
          // Update the user id of all matching profilexEntities in the Db.
          foreach (var profile in profilexEntities)
          {
            profile.UserID = newUserId;
            context.profilexes.AddOrUpdate(profile);
          }
          return context.SaveChanges() > 0;
        }
      }
      finally
      {
        Provider.Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    /// <summary>
    ///  Method to return profile group that matches the given Id.
    /// </summary>
    /// <param name="profilexModelId">Id of the ProfilexModel.</param>
    /// <returns>A ProfilexModel object that matches the Id </returns>
    public ProfilexModel SelectProfileGroup(string profilexModelId)
    {
      Helpers.Helper.AgentDatabaseSemaphore.Wait();
      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(helper))
        {
          //Fetch the corresponding Profilex Entity from the db
          var profilexEntity = context.profilexes
              .Where(pex => pex.profileId == profilexModelId)
              .FirstOrDefault();
          // Map the found profilexEntity to POCO.
          return MapEntitytoPOCO(profilexEntity);
        }
      }
      finally
      {
        Provider.Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    /// <summary>
    ///  Method to return profile group that matches the given ProfilexUdid.
    /// </summary>
    /// <param name="pProfilexUdid">ProfilexUdid of the ProfilexModel.</param>
    /// <returns>A ProfilexModel object that matches the udid </returns>
    public ProfilexModel SelectProfileByUdid(string pProfilexUdid)
    {
      Helpers.Helper.AgentDatabaseSemaphore.Wait();
      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(helper))
        {
          //Fetch the corresponding Profilex Entity from the db
          var profilexEntity = context.profilexes
            .Where(pex => pex.uniqueId == pProfilexUdid)
            .FirstOrDefault();
          // Map the found profilexEntity to POCO.
          return MapEntitytoPOCO(profilexEntity);
        }
      }
      finally
      {
        Provider.Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    /// <summary>
    /// Get profile data based on the profile uuid.
    /// </summary>
    /// <param name="profileUuid"></param>
    /// <returns></returns>
    public ProfilexModel SelectProfileByUuid(string profileUuid)
    {
      Helpers.Helper.AgentDatabaseSemaphore.Wait();
      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(helper))
        {
          //Fetch the corresponding Profilex Entity from the db
          var profilexEntity = context.profilexes
              .Where(pex => pex.ProfileUuid == profileUuid)
              .FirstOrDefault();
          // Map the found profilexEntity to POCO.
          return MapEntitytoPOCO(profilexEntity);
        }
      }
      finally
      {
        Provider.Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    /// <summary>
    ///  Method to return all the profile groups.
    /// </summary>
    /// <returns>A collection of ProfilexModel entities.</returns>
    public ProfilexModel[] SelectAllProfilex(bool loadOnlyDeviceProfiles = false)
    {
      Helpers.Helper.AgentDatabaseSemaphore.Wait();
      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(helper))
        {
          //Fetch the corresponding Profilex Entities from the db
          var profilexEntities = context.profilexes.Select(pex => pex);
          if (loadOnlyDeviceProfiles)
          {
            profilexEntities = profilexEntities.Where(x => x.ProfileContext == "Device");
          }
          var profilexModels = new List<ProfilexModel>();
          foreach (var profilexEntity in profilexEntities)
          {
            // Map the found profilexEntity to POCO.
            var profilexpoco = MapEntitytoPOCO(profilexEntity);
            profilexModels.Add(profilexpoco);
          }
          return profilexModels.ToArray();
        }
      }
      finally
      {
        Provider.Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }
    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Method to map POCO Profilex attributes to Entity Profilex attributes
    /// </summary>
    /// <param name="profilexModel">The source POCO, ProfilexModel object.</param>
    /// <returns>The mapped Profilex entity.</returns>
    private profilex MapPOCOtoEntity(ProfilexModel profilexModel)
    {
      if (profilexModel == null) return null;
      var profilexentity = new profilex()
      {
        profileId = Guid.NewGuid().ToString(),
        name = profilexModel.Name,
        uniqueId = profilexModel.UniqueId,
        Status = profilexModel.Status,
        UserID = profilexModel.UserId,
        ProfileUuid = profilexModel.ProfileUuid,
        Version = profilexModel.Version,
        ProfileTarget = profilexModel.ProfileTarget,
        ProfileContext = profilexModel.ProfileContext
      };
      return profilexentity;
    }

    /// <summary>
    /// Method to map Entity Profilex attributes to POCO Profilex attributes
    /// </summary>
    /// <param name="profilexEntity">The source Profilex entity object.</param>
    /// <returns>The mapped ProfilexModel POCO object.</returns>
    private ProfilexModel MapEntitytoPOCO(profilex profilexEntity)
    {
      if (profilexEntity == null) return null;
      var profilexModel = new ProfilexModel()
      {
        Name = profilexEntity.name,
        UniqueId = profilexEntity.uniqueId,
        Status = profilexEntity.Status,
        UserId = profilexEntity.UserID,
        ProfileUuid = profilexEntity.ProfileUuid,
        Version=profilexEntity.Version,
        ProfileTarget= profilexEntity.ProfileTarget,
        ProfileContext = profilexEntity.ProfileContext
      };
      return profilexModel;
    }
    #endregion Private Methods
  }
}
