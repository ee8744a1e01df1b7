using System.CodeDom.Compiler;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public interface IDeviceEntity : IEntity
    {
    }
}
