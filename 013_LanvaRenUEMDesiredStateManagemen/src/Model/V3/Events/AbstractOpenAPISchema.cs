using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V3.Events
{
    /// <summary>
    ///     Base class for composed OpenAPI schemas.
    /// </summary>
    public abstract class AbstractOpenAPISchema
    {
        /// <summary>
        ///     Custom JSON serializer for objects with additional properties
        /// </summary>
        public static readonly JsonSerializerSettings AdditionalPropertiesSerializerSettings = new JsonSerializerSettings
        {
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy {OverrideSpecifiedNames = false}
            },
            MissingMemberHandling = MissingMemberHandling.Ignore
        };

        /// <summary>
        ///     Custom JSON serializer
        /// </summary>
        static AbstractOpenAPISchema() => SerializerSettings = new JsonSerializerSettings
        {
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ContractResolver = new DefaultContractResolver
                {NamingStrategy = new CamelCaseNamingStrategy {OverrideSpecifiedNames = false}},
            MissingMemberHandling = MissingMemberHandling.Error
        };

        /// <summary>
        ///     Gets or Sets IsNullable
        /// </summary>
        public bool IsNullable { get; protected set; }

        /// <summary>
        ///     Gets or Sets SchemaType
        /// </summary>
        public string SchemaType { get; protected set; }

        /// <summary>
        ///     Custom JSON serializer
        /// </summary>
        public static readonly JsonSerializerSettings SerializerSettings;

        /// <summary>
        ///     Gets the actual instance
        /// </summary>
        /// <value>The actual instance</value>
        public abstract object ActualInstance { get; set; }

        /// <summary>
        ///     Converts the instance into JSON string.
        /// </summary>
        /// <returns>A JSON string.</returns>
        public abstract string ToJson();
    }
}
