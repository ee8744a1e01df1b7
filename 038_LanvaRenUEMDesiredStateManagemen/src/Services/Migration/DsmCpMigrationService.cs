/*
 * Passes batches of action and override migration entities to IDsmCpMigrationRepository and turns
 * the outcome into a boolean. Each method returns true when the repository call completes. When
 * the call throws, it logs the exception together with the whole batch serialized as indented JSON
 * and returns false. Callers therefore see failures only through the return value.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity.Migration;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Migration
{
    /// <inheritdoc/>
    public class DsmCpMigrationService : IDsmCpMigrationService
    {
        private readonly IDsmCpMigrationRepository dsmCpMigrationRepository;
        private readonly ILogger<DsmCpMigrationService> logger;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dsmCpMigrationRepository">dsmCpMigrationRepository</param>
        public DsmCpMigrationService(IDsmCpMigrationRepository dsmCpMigrationRepository, ILogger<DsmCpMigrationService> logger)
        {
            this.dsmCpMigrationRepository = dsmCpMigrationRepository;
            this.logger = logger;
        }
        
        /// <inheritdoc/>
        public async Task<bool> MigrateActionsAsync(IReadOnlyList<ActionMigrationEntity> actions, CancellationToken cancellationToken)
        {
            try
            {    
                // Any exception, including one raised by cancellation, lands in the catch block
                // and becomes false.
                await dsmCpMigrationRepository.MigrateActionsAsync(actions, cancellationToken).ConfigureAwait(false);
                return await Task.FromResult(true).ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, "Error Migrating the actions {actions}", Serialize(actions));
                return await Task.FromResult(false).ConfigureAwait(false);
            }
        }

        /// <inheritdoc/>
        public async Task<bool> MigrateOverridesAsync(IReadOnlyList<OverrideMigrationEntity> overrides, CancellationToken cancellationToken)
        {
            try
            {

                // Same contract as MigrateActionsAsync: true on completion, and false with the
                // serialized batch logged on any exception.
                await dsmCpMigrationRepository.MigrateOverridesAsync(overrides, cancellationToken).ConfigureAwait(false);
                return await Task.FromResult(true).ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, "Error Migrating the overrides {overrides}", Serialize(overrides));
                return await Task.FromResult(false).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Uses System.Text.Json, which the alias in the using directives picks over Newtonsoft.
        /// Indentation spreads the logged batch across lines, and the whole list is written
        /// whatever its size.
        /// </summary>
        private static string Serialize(object logObject)
        {
            return JsonSerializer.Serialize(logObject, new JsonSerializerOptions
            {
                WriteIndented = true
            });
        }
    }
}
