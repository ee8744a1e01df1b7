/*
 * Turns hub inputs into response models. GeneratePayload deserializes application JSON with
 * Json.NET and hands it to an application schema mapper, and GenerateSystemUpdatePayload passes
 * targeted update details straight to an update mapper. Both mappers are created once in the
 * constructor and kept for the generator's lifetime, and the logger is given only to the update
 * mapper.
 */
using LanvaRen.UEM.SyncML.Generator.Model.Api;
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub;
using LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Implementations
{
    public class SfdHubPayloadGenerator: Interfaces.IHubPayloadGenerator
    {
        private readonly ApplicationSchemaMapper applicationSchemaMapper;
        private readonly TargetedSystemUpdateSchemaMapper targetedSystemUpdateSchemaMapper;
        private readonly ILogger<SfdHubPayloadGenerator> logger;

        public SfdHubPayloadGenerator(ILogger<SfdHubPayloadGenerator> logger)
        {
            this.applicationSchemaMapper = new ApplicationSchemaMapper();
            this.targetedSystemUpdateSchemaMapper = new TargetedSystemUpdateSchemaMapper(logger);
            this.logger = logger;
        }

        public ApplicationResponse GeneratePayload(string json)
        {
            // A JSON literal null deserializes to null, which is handed to the mapper unchanged.
            ApplicationDetails applicationDetails = JsonConvert.DeserializeObject<ApplicationDetails>(json);            
            return applicationSchemaMapper.MapApplicationDetails(applicationDetails);
        }

        public TargetedSystemUpdateResponse GenerateSystemUpdatePayload(TargetedSystemUpdateDetails updates)
        {
            return targetedSystemUpdateSchemaMapper.MapUpdateDetails(updates);
        }
    }
}
