using Core.Data.Contracts;
using LiteDB;
using System;

namespace Core.Model
{
    /// <summary>
    /// Represents app metadata
    /// </summary>
    public partial class AppMetadataModel : AgentBaseModel, IUnique
    {
        /// <summary>
        /// App package id
        /// </summary>
        public string AppPackageId { get; set; }

        /// <summary>
        /// Hash
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        /// Resource Uuid
        /// </summary>
        public string ResourceUuid { get; set; }
    }
}
