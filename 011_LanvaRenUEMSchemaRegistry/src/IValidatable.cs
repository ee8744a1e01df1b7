using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace LanvaRen.UEM.SchemaRegistry
{
    /// <summary>
    /// This interface should be used to identify API specs in mac changes
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public interface IValidatable
    {
        IImmutableDictionary<string, object> Validate(string groupName = null);
    }

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    internal interface IValidatableInternal : IValidatable
    {
        IDictionary<string, object> ErrorMap { get; }
    }
}
