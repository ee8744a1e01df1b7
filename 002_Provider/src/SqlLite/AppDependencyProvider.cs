/*
 * Reads and writes application-to-dependency pairs in the agent's SQLite store through a fresh
 * entity context per call. Every public method first takes the process-wide
 * Helper.AgentDatabaseSemaphore and releases it in a finally block, so database access here is
 * serialized with the other providers that use the same semaphore. Adding skips pairs already
 * stored, deleting removes every pair owned by the given application ids, and reading returns all
 * stored pairs as models.
 */
namespace Provider.SqlLite
{
    using System.Collections.Generic;
    using System.Linq;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Core.Model;
    using Helpers;
    using Helper = Provider.Helpers.Helper;

    /// <summary>
    /// Defines the <see cref="AppDependencyProvider" />.
    /// </summary>
    public class AppDependencyProvider
    {
        /// <summary>
        /// Handed to every new context, which builds its connection string from the helper's
        /// ConnectionString.
        /// </summary>
        private readonly IHelper helper;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppDependencyProvider"/> class.
        /// </summary>
        /// <param name="helper">The helper<see cref="IHelper"/>.</param>
        public AppDependencyProvider(IHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// The AddAppDependencies.
        /// </summary>
        /// <param name="appDependencies">The appDependencies<see cref="List{AppDependencyModel}"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public bool AddAppDependencies(List<AppDependencyModel> appDependencies)
        {
            // The wait sits outside the try so that the finally releases only a slot this call
            // actually acquired.
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                List<AppDependency> existingDependencies;

                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // The whole table is loaded into memory, so the duplicate check below runs in
                    // LINQ to Objects rather than as a database query.
                    existingDependencies = context.AppDependencies.ToList();

                    // A pair counts as existing only when both ids match; for example, with (A,B)
                    // stored, an input of (A,B) and (A,C) queues only (A,C).
                    var dependenciesToBeAdded = appDependencies
                        .Where(x => !existingDependencies.Any(y =>
                        y.ApplicationId == x.ApplicationId
                        && y.DependencyId == x.DependencyId));

                    var dependencyEntitiesToBeAdded = new List<AppDependency>();

                    foreach (var appDependency in dependenciesToBeAdded ?? Enumerable.Empty<AppDependencyModel>())
                    {
                        dependencyEntitiesToBeAdded.Add(new AppDependency
                        {
                            ApplicationId = appDependency.ApplicationId,
                            DependencyId = appDependency.DependencyId
                        });
                    }

                    // When nothing is new, no save is attempted and true is returned, so a no-op
                    // counts as success; otherwise the result is whether any row was written.
                    if (dependencyEntitiesToBeAdded.Any())
                    {
                        context.AppDependencies.AddRange(dependencyEntitiesToBeAdded);
                        return context.SaveChanges() > 0;
                    }

                    return true;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// The DeleteAppDependencies.
        /// </summary>
        /// <param name="applicationIds">The applicationIds<see cref="List{String}"/>.</param>
        /// <returns>The <see cref="bool" />.</returns>
        public bool DeleteAppDependencies(List<string> applicationIds)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // Contains is turned into a query over the given ids; an empty list or ids
                    // with no rows match nothing, so the save writes nothing and the method
                    // returns false.
                    var dependenciesToBeDeleted = context.AppDependencies.Where(x => applicationIds.Contains(x.ApplicationId));
                    context.AppDependencies.RemoveRange(dependenciesToBeDeleted);
                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// The GetAllDependencies.
        /// </summary>
        /// <returns>The <see cref="List{AppDependencyModel}"/>.</returns>
        public List<AppDependencyModel> GetAllDependencies()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // The projection runs in the query, and ToList materializes it before the
                    // context is disposed so the returned list does not depend on the closed
                    // context.
                    return context.AppDependencies.Select(x => new AppDependencyModel
                    {
                        ApplicationId = x.ApplicationId,
                        DependencyId = x.DependencyId
                    }).ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
    }
}
