using System.CodeDom.Compiler;

namespace LanvaRen.UEM.SchemaRegistry.V1.ApplicationNs
{
    /// <summary>
    /// Marks the application delivery settings of one platform (iOS, Android for Work, Android Management API).
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public interface IAdpDeliveryGroup
    {
    }
}
