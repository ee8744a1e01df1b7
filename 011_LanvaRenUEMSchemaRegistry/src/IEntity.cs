using System.CodeDom.Compiler;

namespace LanvaRen.UEM.SchemaRegistry
{
    /// <summary>
    /// Marks a generated record that is an event of the public schema.
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public interface IEvent
    {
    }

    /// <summary>
    /// Marks a generated record that is an entity of the public schema.
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public interface IEntity
    {
    }

    /// <summary>
    /// Marks an entity whose equality is defined by its unique keys rather than all of its fields.
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public interface IHasDefinedUniqueKeys
    {
    }

    /// <summary>
    /// Marks an entity whose items are always compared field by field when a diff is generated.
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public interface IForceGenerateItemDiff
    {
    }
}
