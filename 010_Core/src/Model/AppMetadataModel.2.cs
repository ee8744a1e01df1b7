using Core.Data.Contracts;
using LiteDB;
using System;

namespace Core.Model
{
    /// <summary>
    /// Represents app metadata
    /// </summary>
    public class AppMetadataModel : AgentBaseModel, IUnique
    {
        /// <summary>
        /// App package id
        /// </summary>
        [BsonId]
        public string AppPackageId { get; set; }

        /// <summary>
        /// Version
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Product code
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// Hash
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        /// Application Uuid
        /// </summary>
        public string ApplicationUuid { get; set; }

        /// <summary>
        /// Resource Uuid
        /// </summary>
        public string ResourceUuid { get; set; }
    }
}
