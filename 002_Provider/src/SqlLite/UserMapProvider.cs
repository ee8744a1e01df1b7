/*
 * Keeps the link between device user SIDs and their AW user ids and uuids in the local database,
 * with a status for each. When an Active model is saved, every Active row is first marked
 * Inactive, so the new mapping becomes the Active one. Each database step holds
 * Helper.AgentDatabaseSemaphore around its own context. Status is stored as the UserState name and
 * parsed back on read.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Microsoft.Extensions.Logging;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;

namespace Provider.SqlLite
{
    public class UserMapProvider
    {
        private readonly IHelper helper;

        public UserMapProvider(IHelper helper)
        {
            this.helper = helper;
        }

        public bool SaveUserMapping(UserMapModel model)
        {
            // DeactivateActiveUser takes the semaphore itself, so it is called before this method
            // acquires it rather than inside the try.
            if (model.Status == UserState.Active)
            {
                this.DeactivateActiveUser();
            }

            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    var dbModel = MapToEntity(model);
                    // AddOrUpdate inserts the row or overwrites the one with the same key, so
                    // saving an existing mapping again replaces its fields.
                    context.AWDeviceUserMaps.AddOrUpdate(dbModel);

                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public IList<UserMapModel> GetAllUserMappings()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    var result = context.AWDeviceUserMaps.Select(pex => pex);

                    // Filled inside the using block so the list is complete before the context
                    // closes; an empty table gives an empty list.
                    var models = new List<UserMapModel>();
                    foreach (var entity in result)
                    {
                        models.Add(this.MapEntityToModel(entity));
                    }
                    return models;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        private void DeactivateActiveUser()
        {
            string activeState = UserState.Active.ToString();
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // Status is compared as text, matching how MapToEntity stores it.
                    var result = context.AWDeviceUserMaps.Where(pex => pex.Status == activeState);

                    foreach (var entity in result)
                    {
                        entity.Status = UserState.Inactive.ToString();
                        context.AWDeviceUserMaps.AddOrUpdate(entity);
                    }

                    // The result is not checked; with no Active rows there is nothing to save.
                    context.SaveChanges();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        private static AWDeviceUserMap MapToEntity(UserMapModel model)
        {
            return new AWDeviceUserMap
            {
                AWUserID = model.UserId,
                DeviceUserID = model.UserSid,
                Status = model.Status.ToString(),
                AWUserUuid = model.UserUuid
            };
        }

        /// <summary>
        /// Enum.Parse throws if a stored status is not a UserState name.
        /// </summary>
        private UserMapModel MapEntityToModel(AWDeviceUserMap entity)
        {
            return new UserMapModel
            {
                UserId = entity.AWUserID,
                UserSid = entity.DeviceUserID,
                Status = (UserState)Enum.Parse(typeof(UserState), entity.Status),
                UserUuid = entity.AWUserUuid
            };
        }
    }
}
