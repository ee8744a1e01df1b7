/*
 * Stores and reads per-script execution records keyed by script UUID in the local database. Each
 * method takes the shared Helper.AgentDatabaseSemaphore, works in its own
 * awWindowsAgentProviderDbEntities context and releases the semaphore in finally. None of the
 * methods catch exceptions, so database errors reach the caller. Conversion between entities and
 * ScriptExecutionDetailsModel goes through the ToScriptExecutionDetailEntity,
 * UpdateScriptExecutionDetail and ToScriptExecutionDetailsModel extensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;

namespace Provider.SqlLite
{
    public class ScriptExecutionDetailProvider
    {
        private readonly IHelper helper;
        public ScriptExecutionDetailProvider(IHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// Upserts by ScriptUuid compared ignoring case: a matching record is updated in place,
        /// otherwise a new entity is added. The SaveChanges count is returned, so 0 means nothing
        /// had to be written.
        /// </summary>
        public int SaveExecutionDetails(ScriptExecutionDetailsModel scriptExecutionDetailsModel)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    var scriptExecutionDetail = context.ScriptExecutionDetails
                                .FirstOrDefault(s => s.ScriptUuid.Equals(scriptExecutionDetailsModel.ScriptUuid, StringComparison.InvariantCultureIgnoreCase));

                    if (scriptExecutionDetail != null)
                    {
                        scriptExecutionDetail.UpdateScriptExecutionDetail(scriptExecutionDetailsModel);
                    }
                    else
                    {
                        context.ScriptExecutionDetails.Add(scriptExecutionDetailsModel.ToScriptExecutionDetailEntity());
                    }
                    return context.SaveChanges();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns null when no record has a matching UUID, compared ignoring case.
        /// </summary>
        public ScriptExecutionDetailsModel GetScriptExecutionDetail(string scriptUuid)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    var scriptExecutionDetail = context.ScriptExecutionDetails
                        .Where(scriptDetail => scriptDetail.ScriptUuid.Equals(scriptUuid,
                            StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    return scriptExecutionDetail?.ToScriptExecutionDetailsModel();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public IList<ScriptExecutionDetailsModel> GetScriptExecutionDetails()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // ToList reads all rows first, so the mapping to models runs in memory after
                    // the query rather than inside it.
                    var scriptExecutionDetails = context.ScriptExecutionDetails.ToList()
                        .Select(s => s.ToScriptExecutionDetailsModel());

                    return scriptExecutionDetails?.ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
    }
}
