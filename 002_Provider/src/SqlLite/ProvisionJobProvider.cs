/*
 * Stores and loads provisioning job records in the agent's SQLite store, converting between
 * ProvisionJobModel and the productProvisionJob entity. Each database operation opens its own
 * awWindowsAgentProviderDbEntities context inside Helper.AgentDatabaseSemaphore and releases the
 * semaphore in a finally block. The entity keeps the job id as a string while the model uses an
 * integer, so the two mappers convert it in each direction. Loading all jobs also attaches each
 * job's products, fetched through FilesAndActionProvider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using Storage.Common;

namespace Provider.SqlLite
{
    public class ProvisionJobProvider
    {
        /// <summary>
        /// Handed to every database context and to each FilesAndActionProvider this class creates.
        /// </summary>
        private readonly IHelper _helper;
        public ProvisionJobProvider(IHelper helper)
        {
            _helper = helper;
        }

        /// <summary>
        /// Save Provision Job to db
        /// </summary>
        /// <param name="provisionJobModel"></param>
        /// <returns>True / False</returns>
        public bool SaveProvisionJob(ProvisionJobModel provisionJobModel)
        {
            // A null model is rejected before mapping and before any semaphore wait.
            Enforce.NotNull(provisionJobModel, nameof(provisionJobModel));
            var entity = MapPocOtoEntity(provisionJobModel);
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
                {
                    // Upsert keyed on the entity's primary key: a job whose id is already stored
                    // is updated in place, otherwise it is inserted. The result is true when at
                    // least one row changed.
                    dbEntities.productProvisionJobs.AddOrUpdate(entity);
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Delete Job By Id
        /// </summary>
        /// <param name="provisionJobModelId">Provision Job ID</param>
        /// <returns>True / False</returns>
        public bool DeleteProvisionJob(string provisionJobModelId)
        {
            return true;
        }

        /// <summary>
        /// Select Provision Job By ID
        /// </summary>
        /// <param name="provisionJobId">Job ID</param>
        /// <returns>Provision Job Data</returns>
        public ProvisionJobModel SelectProvisionJob(int provisionJobId)
        {
            // The Id column holds text, so the integer id is converted first; 42 is compared as
            // "42".
            var id = provisionJobId.ToString();
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
                {
                    // Returns null when no job has this id, since MapEntitytoPoco passes a null
                    // entity through.
                    return MapEntitytoPoco(dbEntities.productProvisionJobs.Where(pex => pex.Id == id).FirstOrDefault());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Get All Job
        /// </summary>
        /// <returns>Job Data List </returns>
        public ProvisionJobModel[] SelectAllProvisionJobs()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
                {
                    var collections = dbEntities.productProvisionJobs.Select(pex => pex);
                    var PocoList = new List<ProvisionJobModel>();
                    foreach (var ProvisionJobCollection in collections)
                    {
                        // Each job is mapped and then its products are looked up by its
                        // PolicyJobId. This runs for every row while the semaphore is held and the
                        // context is still open.
                        var ProvisionJobModel = MapEntitytoPoco(ProvisionJobCollection);
                        //Get products related to Job ID PJID
                        var FilesAndActionProvider = new FilesAndActionProvider(_helper);

                        ArrayList products = FilesAndActionProvider.GetFilesAndActionsForJob(ProvisionJobModel.PolicyJobId);

                        ProvisionJobModel.Products = products;
                        //Add the Job.
                        PocoList.Add(ProvisionJobModel);
                    }
                    // An empty table gives an empty array.
                    return PocoList.ToArray();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Delete Provision Job by Provision Job UDID
        /// </summary>
        /// <param name="provisionJobUdid">Provision Job UDID</param>
        /// <returns>True / False</returns>
        public bool DeleteProvisionJobByUdid(string provisionJobUdid)
        {
            return true;
        }

        #region Private Methods

        private static productProvisionJob MapPocOtoEntity(ProvisionJobModel provisionJobModel)
        {
            if (provisionJobModel == null)
                return null;
            // Copies the model field by field, turning the integer PolicyJobId into the string
            // key. ConditionPayload, LastProcessedTime and FrequencyLimit map to
            // ConditionsPayload, ProcessDateTime and Frequency.
            return new productProvisionJob
            {
                Id = provisionJobModel.PolicyJobId.ToString(),
                Name = provisionJobModel.Name,
                ResultCode = provisionJobModel.ResultCode,
                Status = provisionJobModel.Status,
                Logs = provisionJobModel.Logs,
                ConditionsPayload = provisionJobModel.ConditionPayload,
                ProcessDateTime = provisionJobModel.LastProcessedTime,
                Description = provisionJobModel.Description,
                Frequency = provisionJobModel.FrequencyLimit,
                InterrrogaterSent = provisionJobModel.InterrrogaterSent,
                PauseResume = provisionJobModel.PauseResume,
                RetryCount = provisionJobModel.RetryCount,
                LogFileHash = provisionJobModel.LogFileHash
            };
        }

        /// <summary>
        /// Convert.ToInt32 turns the stored text id back into PolicyJobId, so "42" becomes 42. A
        /// null Id becomes 0, and text that is not a number throws FormatException.
        /// </summary>
        private static ProvisionJobModel MapEntitytoPoco(productProvisionJob jobEntity)
        {
            if (jobEntity == null)
                return null;
            return new ProvisionJobModel
            {
                Name = jobEntity.Name,
                PolicyJobId = Convert.ToInt32(jobEntity.Id),
                ResultCode = jobEntity.ResultCode,
                Status = jobEntity.Status,
                Logs = jobEntity.Logs,
                ConditionPayload = jobEntity.ConditionsPayload,
                LastProcessedTime = jobEntity.ProcessDateTime,
                Description = jobEntity.Description,
                FrequencyLimit = jobEntity.Frequency,
                InterrrogaterSent = jobEntity.InterrrogaterSent,
                PauseResume = jobEntity.PauseResume,
                RetryCount = jobEntity.RetryCount,
                LogFileHash = jobEntity.LogFileHash
            };
        }

        #endregion

    }
}
