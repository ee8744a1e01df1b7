using System.CodeDom.Compiler;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;

namespace LanvaRen.UEM.SchemaRegistry
{
    /// <summary>
    /// This interface should be used to identify API specs in mac changes
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public interface IAuditable
    {
        Audit Audit { get; }
    }
}
