/*
 * Persists a queue of delayed device actions and reads it back, converting between
 * DeviceActionQueueModel and the stored DeviceActionQueue row. Both public methods take the shared
 * Helper.AgentDatabaseSemaphore with a blocking Wait, do their work on a fresh context and release
 * the lock in finally. Reading goes through a private helper that does not take the semaphore
 * itself, so it relies on its caller already holding it.
 */
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;

namespace Provider.SqlLite
{
    public class DeviceActionQueueProvider
    {
        private readonly IHelper helper;

        public DeviceActionQueueProvider(IHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// To Add Command to be delayed to queue.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool AddCommandToQueue(DeviceActionQueueModel model)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var db = new awWindowsAgentProviderDbEntities(this.helper))
                {       
                    var entity = this.MapModelToEntity(model);
                    // AddOrUpdate matches on the entity key, so adding a command whose key already
                    // exists overwrites that stored row instead of inserting a duplicate.
                    db.DeviceActionQueues.AddOrUpdate(entity);
                       
                    // True when SaveChanges wrote at least one row.
                    return db.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// To Get all the commands in the Queue
        /// </summary>
        /// <returns></returns>
        public List<DeviceActionQueueModel> GetAllCommandsInQueue()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                return GetAllCommandsInQueueRaw();
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }


        /// <summary>
        /// To Convert Entity To model
        /// </summary>
        /// <param name="actionEntity"></param>
        /// <returns></returns>
        private DeviceActionQueueModel MapEntityToModel(DeviceActionQueue actionEntity)
        {
            // Nullable columns get defaults when read: a missing attempt count becomes 0, a
            // missing retry limit becomes 3, a missing last run becomes DateTime.MinValue and a
            // missing interval becomes 0. Example: a row stored with MaxRetry NULL comes back with
            // MaxRetry 3.
            return new DeviceActionQueueModel()
            {
                UserId = actionEntity.UserID,
                AttemptCount = actionEntity.AttemptCount ?? 0,
                MaxRetry = actionEntity.MaxRetry ?? 3,
                Status = actionEntity.Status,
                Payload = actionEntity.Payload,
                ActionId = actionEntity.ActionID,
                ActionType = actionEntity.ActionType,
                LastExecutionTime = actionEntity.LastExecutionTime ?? System.DateTime.MinValue,
                Interval = actionEntity.Interval ?? 0
            };
        }


        /// <summary>
        /// To Convert Model to Entity;
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private DeviceActionQueue MapModelToEntity(DeviceActionQueueModel model)
        {
            // Field-by-field copy back to the stored row; the defaults applied on read are written
            // as real values when a model read from storage is saved again.
            return new DeviceActionQueue()
            {
                UserID = model.UserId,
                ActionID = model.ActionId,
                ActionType = model.ActionType,
                AttemptCount = model.AttemptCount,
                MaxRetry = model.MaxRetry,
                Payload = model.Payload,
                Status = model.Status,
                Interval = model.Interval,
                LastExecutionTime = model.LastExecutionTime
            };
        }

        /// <summary>
        /// To Get all commands in the queue
        /// </summary>
        /// <returns></returns>
        private List<DeviceActionQueueModel> GetAllCommandsInQueueRaw()
        {
            using (var db = new awWindowsAgentProviderDbEntities(this.helper))
            {
                var deviceCommandsInQueue = new List<DeviceActionQueueModel>();
                // Loads every queued row in one query; an empty table gives an empty list, not
                // null.
                var actionEntities = db.DeviceActionQueues.Select(pex => pex).ToList();
                foreach (var actionEntity in actionEntities)
                {
                    var DeviceAction = MapEntityToModel(actionEntity);
                    deviceCommandsInQueue.Add(DeviceAction);
                }

                return deviceCommandsInQueue;
            }
        }
    }
}
