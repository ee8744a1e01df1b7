/*
 * Manages a queue of device action commands held in the DeviceActionQueueRepository. Callers can
 * add commands, take the next one (read, then delete), list all of them, remove one by ActionId,
 * or retry or enqueue a command. Every method opens its own async storage context from the
 * injected IDbContext and disposes it before finishing. In the retry-or-add path,
 * AddCommandToQueueAsync opens a second context while the outer one is still open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using Core.Model;
using Core.Provider;
using Storage.Contexts;

namespace Provider.LiteDB
{
    public class DeviceActionQueueProvider : IDeviceCommandQueueProvider
    {
        private readonly IDbContext dbContext;
        /// <summary>
        /// Holds the default MaxRetry for each action type. It is read only when a command with no
        /// ActionId and no matching queued command arrives with MaxRetry 0. Both listed types map
        /// to -1.
        /// </summary>
        private readonly Dictionary<QueueActionType, int> maxRetriesDictionary = new Dictionary<QueueActionType, int>()
        {
            { QueueActionType.Enroll, -1 },
            { QueueActionType.Provision, -1 }
        };

        public DeviceActionQueueProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async Task<bool> AddCommandToQueueAsync(DeviceActionQueueModel model)
        {
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.DeviceActionQueueRepository.UpsertAsync(model);
            }
        }

        public async Task<bool> AddCommandToQueueAsync(IList<DeviceActionQueueModel> models)
        {
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // UpsertManyAsync returns a count. Any non-negative count counts as success,
                // including 0 for an empty list.
                return await storageContext.DeviceActionQueueRepository.UpsertManyAsync(models) >= 0;
            }
        }

        public async Task<DeviceActionQueueModel> GetNextCommandAsync()
        {
            DeviceActionQueueModel actionModel;
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // The next command is whatever GetAllAsync yields first, so the order comes from
                // the repository. The command is deleted after it is read, so it leaves the queue
                // once handed out.
                actionModel = (await storageContext.DeviceActionQueueRepository.GetAllAsync()).FirstOrDefault();
                if(actionModel != null)
                {
                    await storageContext.DeviceActionQueueRepository.DeleteAsync(actionModel);
                }
               
            }

            // This is null when the queue is empty.
            return actionModel;
        }

        public async Task<List<DeviceActionQueueModel>> GetAllCommandsInQueueAsync()
        {
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return (await storageContext.DeviceActionQueueRepository.GetAllAsync()).ToList();
            }
        }

        public async Task<bool> UpdateAttemptCountOrAddDeviceCommandQueueAsync(DeviceActionQueueModel command)
        {
            // When a command has an ActionId, a copy of it is upserted with the attempt count
            // raised by one, so AttemptCount 2 is stored as 3. In every branch the upsert's bool
            // is ignored and the method returns true.
            if (!string.IsNullOrEmpty(command.ActionId))
            {
                await AddCommandToQueueAsync(
                                                new DeviceActionQueueModel()
                                                {
                                                    UserId = command.UserId,
                                                    AttemptCount = command.AttemptCount + 1,
                                                    MaxRetry = command.MaxRetry,
                                                    Status = command.Status,
                                                    Payload = command.Payload,
                                                    ActionId = command.ActionId,
                                                    ActionType = command.ActionType,
                                                    LastExecutionTime = command.LastExecutionTime,
                                                    Interval = command.Interval
                                                }).ConfigureAwait(false);

                return true;
            }

            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // When there is no ActionId, the first queued command with the same ActionType and
                // UserId is looked up. That stored entry supplies AttemptCount + 1, MaxRetry and
                // ActionId. Status, Payload, timing and Interval come from the incoming command.
                var commandInQueue = (await storageContext.DeviceActionQueueRepository.GetManyAsync(pex => pex.ActionType == command.ActionType && pex.UserId == command.UserId)).FirstOrDefault();
                if (commandInQueue != null)
                {
                    await AddCommandToQueueAsync(
                                                    new DeviceActionQueueModel()
                                                    {
                                                        UserId = command.UserId,
                                                        AttemptCount = commandInQueue.AttemptCount + 1,
                                                        MaxRetry = commandInQueue.MaxRetry,
                                                        Status = command.Status,
                                                        Payload = command.Payload,
                                                        ActionId = commandInQueue.ActionId,
                                                        ActionType = command.ActionType,
                                                        LastExecutionTime = command.LastExecutionTime,
                                                        Interval = command.Interval
                                                    }).ConfigureAwait(false);
                    return true;
                }
                else
                {
                    // Only a brand-new command with MaxRetry 0 takes the default. Enum.Parse
                    // throws if ActionType is not the name of a QueueActionType member.
                    if(command.MaxRetry == 0)
                    {
                        int maxRetry;
                        // TryGetValue leaves maxRetry at 0 when the type has no entry, so MaxRetry
                        // stays 0 in that case. Enroll and Provision become -1.
                        this.maxRetriesDictionary.TryGetValue((QueueActionType)Enum.Parse(typeof(QueueActionType), command.ActionType), out maxRetry);
                        if (maxRetry != 0)
                        {
                            command.MaxRetry = maxRetry;
                        }
                    }
                    
                    // A new entry starts with AttemptCount 0, an empty Status and a freshly
                    // generated GUID as its ActionId. This ActionId is what later calls use to
                    // find the command.
                    await AddCommandToQueueAsync(
                                                    new DeviceActionQueueModel()
                                                    {
                                                        UserId = command.UserId,
                                                        AttemptCount = 0,
                                                        MaxRetry = command.MaxRetry,
                                                        Status = string.Empty,
                                                        Payload = command.Payload,
                                                        ActionId = Guid.NewGuid().ToString(),
                                                        ActionType = command.ActionType.ToString(),
                                                        LastExecutionTime = command.LastExecutionTime,
                                                        Interval = command.Interval
                                                    }).ConfigureAwait(false);

                    return true;
                }
            }
        }

        public async Task RemoveCommandFromQueueAsync(string commandId)
        {
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // SingleOrDefault throws if more than one queued command shares this ActionId.
                // When no command matches, nothing is deleted and no error is raised.
                var command = (await storageContext.DeviceActionQueueRepository.GetManyAsync(pex => pex.ActionId == commandId)).SingleOrDefault();
                if(command != null)
                {
                    await storageContext.DeviceActionQueueRepository.DeleteAsync(command);
                }
            }
        }
    }
}
