#pragma warning disable
using System;
using System.CodeDom.Compiler;

namespace LanvaRen.UEM.SchemaRegistry
{
    /// <summary>
    /// Marks a generated entity, enum or property with an Avro schema alias.
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class AliasAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AliasAttribute"/> class.
        /// </summary>
        /// <param name="value">The value. (i.e. fully-qualified Avro schema name.)</param>
        public AliasAttribute(string value) { Value = value; SchemaUri = string.Empty; }

        /// <summary>
        /// Get the schema URI hosting the schema.
        /// </summary>
        public string SchemaUri { get; set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AliasAttribute"/> is nullable.
        /// </summary>
        public bool IsNullable { get; set; }
    }
}
