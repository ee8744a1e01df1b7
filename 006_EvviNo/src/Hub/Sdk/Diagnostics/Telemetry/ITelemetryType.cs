namespace EvviNo.Hub.Sdk.Diagnostics.Telemetry
{
    /// <summary>
    /// The telemetry type.
    /// </summary>
    public interface ITelemetryType
    {
        /// <summary>
        /// The type name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The type of telemetry being stored.  This indicates the type of data being handled (exception, strings, events...).
        /// </summary>
        string Type { get; set; }

        /// <summary>
        /// The Kingdom of the type.  This provides high level context and could be "Device", "PhysicalObject", "Action", "LogicOperator", or "ExceptionType".
        /// </summary>
        string Kingdom { get; set; }

        /// <summary>
        /// The phylum of the type.
        /// </summary>
        string Phylum { get; set; }

        /// <summary>
        /// The class of the type.
        /// </summary>
        string Class { get; set; }

        /// <summary>
        /// The order of the type.
        /// </summary>
        string Order { get; set; }

        /// <summary>
        /// The family of the type.
        /// </summary>
        string Family { get; set; }

        /// <summary>
        /// The genus of the type.
        /// </summary>
        string Genus { get; set; }

        /// <summary>
        /// The species of the type.
        /// </summary>
        string Species { get; set; }

        /// <summary>
        /// The ToString method to print an assembled name and type.
        /// </summary>
        /// <returns>A string representation of various string properties that make up ontology.
        ///  returns unassembled string if invalid.</returns>
        string ToString();
    }
}
