/*
 * Stores and reads file-and-action records through an Entity Framework context, translating
 * between Core.Model.FileAndActionModel and the FileAndAction entity. Most methods wait on the
 * shared Helper.AgentDatabaseSemaphore, open a fresh awWindowsAgentProviderDbEntities built from
 * the injected IHelper, do their query or save, and release the semaphore in a finally block so an
 * exception cannot leave it held. The entity keeps the product id as a string in Id. Callers pass
 * integers, which are converted with ToString before querying, and the mapping back parses Id with
 * Convert.ToInt32.
 */
using Storage.Common;

namespace Provider.SqlLite
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Linq;
    using System.Linq.Expressions;

    using VELVEREN.Win32.Utilities.GenericHelper;

    using Provider.Helpers;
    using Helper = Provider.Helpers.Helper;

    public class FilesAndActionProvider
    {        
        /// <summary>
        /// Passed to every database context this class creates; the class keeps no other state.
        /// </summary>
        private readonly IHelper helper;

        public FilesAndActionProvider(IHelper helper)
        {
            this.helper = helper;
        }
        
        /// <summary>
        /// Upserts one record. Enforce.NotNull rejects a null model before anything is mapped, and
        /// AddOrUpdate matches on the entity key, inserting when no row matches and overwriting the
        /// stored columns otherwise. Returns true when SaveChanges reports at least one affected
        /// row.
        /// </summary>
        public bool SaveFilesAndAction(Core.Model.FileAndActionModel filesAndActionModel)
        {
            Enforce.NotNull(filesAndActionModel, "filesAndActionModel");
            // Mapping runs before the semaphore wait, so the database lock is not held during it;
            // a ProductId of 42 becomes an entity Id of "42".
            var propertyEntity = this.MapPOCOtoEntity(filesAndActionModel);            
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {                   
                    context.FileAndActions.AddOrUpdate(propertyEntity);                    
                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                // Released even when the context or SaveChanges throws, so the other providers
                // sharing this semaphore are not left waiting.
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public bool DeletefilesAndAction(int filesAndActionModelId)
        {
            // The Id column is a string, so the integer is converted once outside the query; for 7
            // the query compares against "7".
            string id = filesAndActionModelId.ToString();
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {                    
                    var query = context.FileAndActions.Where(pex => pex.Id == id);
                    // Removes every matching row. With no match nothing is removed, SaveChanges
                    // returns 0 and the method returns false.
                    foreach (var filesAndActions in query)
                    {                     
                        context.FileAndActions.Remove(filesAndActions);
                    }
                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public Core.Model.FileAndActionModel SelectfilesAndAction(int filesAndActionId)
        {                        
            string id = filesAndActionId.ToString();
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {                   
                    // When no row matches, FirstOrDefault yields null and MapEntitytoPOCO passes
                    // that null back to the caller rather than throwing.
                    var query = context.FileAndActions.Where(pex => string.Compare(pex.Id, id) == 0).FirstOrDefault();
                    return this.MapEntitytoPOCO(query);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public Core.Model.FileAndActionModel SelectFilesAndActionByUdid(string filesAndActionUdid)
        {
            return null;
        }

        public Core.Model.FileAndActionModel[] SelectAllFilesAndAction()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {                    
                    // Loads the whole table and maps each row while the context is still open; an
                    // empty table gives an empty array rather than null.
                    var query = context.FileAndActions.Select(pex => pex);
                    IList<Core.Model.FileAndActionModel> result = new List<Core.Model.FileAndActionModel>();
                    foreach (var filesActionEntity in query)
                    {
                        var filesAndActionModel = this.MapEntitytoPOCO(filesActionEntity);
                        result.Add(filesAndActionModel);
                    }

                    return result.ToArray();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public bool DeleteFilesAndActionByUdid(string filesAndActionUdid)
        {
            return true;
        }

        public bool DeleteFilesAndActionByJobId(int provisionJobId)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // Removes all records tied to the provisioning job; returns false when the job
                    // has none.
                    var query = context.FileAndActions.Where(pex => pex.ProvisionJobId == provisionJobId);
                    foreach (var filesAndActions in query)
                    {                        
                        context.FileAndActions.Remove(filesAndActions);
                    }

                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public Core.Model.FileAndActionModel GetFilesAndActionsForProduct(string productId)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {                
                    // productId is compared directly with the string Id, so it must be the decimal
                    // text of the product number, such as "42", to match.
                    var query = context.FileAndActions.Where(pex => pex.Id == productId).FirstOrDefault();
                    return this.MapEntitytoPOCO(query);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
        
        /// <summary>
        /// Builds an untyped ArrayList holding one FileAndActionModel per row of the job; the list
        /// is empty when no rows match.
        /// </summary>
        internal ArrayList GetFilesAndActionsForJob(int jobId)
        {
            using (var context = new awWindowsAgentProviderDbEntities(this.helper))
            {                
                var query = context.FileAndActions.Where(pex => pex.ProvisionJobId == jobId);
                ArrayList list = new ArrayList();
                foreach (var filesAndActions in query)
                {                    
                    Core.Model.FileAndActionModel model = this.MapEntitytoPOCO(filesAndActions);
                    list.Add(model);
                }

                return list;
            }
        }

        /// <summary>
        /// Copies the model's fields into a new entity, turning ProductId into its string form for
        /// Id; a null model gives null.
        /// </summary>
        private FileAndAction MapPOCOtoEntity(Core.Model.FileAndActionModel fileAndActionModel)        
        {            
            FileAndAction pex = new FileAndAction() { };
            if (fileAndActionModel == null)
            {
                return null;
            }

            pex.Id = fileAndActionModel.ProductId.ToString();
            pex.Status = fileAndActionModel.Status;
            pex.Version = fileAndActionModel.Version;
            pex.Payload = fileAndActionModel.Payload;
            pex.ProvisionJobId = fileAndActionModel.ProvisionJobId;
            pex.Name = fileAndActionModel.Name;
            return pex;
        }

        /// <summary>
        /// Reverses MapPOCOtoEntity. Id is parsed with Convert.ToInt32, so an Id that is not
        /// integer text throws a FormatException, while "42" gives ProductId 42. A null entity
        /// gives null.
        /// </summary>
        private Core.Model.FileAndActionModel MapEntitytoPOCO(FileAndAction entity)
        {
            if (entity == null)
            {
                return null;
            }

            Core.Model.FileAndActionModel model = new Core.Model.FileAndActionModel()
            {
                ProductId = Convert.ToInt32(entity.Id),
                Status = entity.Status,
                Version = entity.Version,
                Payload = entity.Payload,
                ProvisionJobId = entity.ProvisionJobId,
                Name = entity.Name
            };

            return model;
        }
    }
}
