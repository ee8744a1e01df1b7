/*
 * One method turns an application, optional dependencies, extended properties and rollback entity
 * into a string payload; SfdJsonGenerator implements it.
 */
using LanvaRen.UEM.SyncML.Generator.Model;
using System.Collections.Generic;

namespace LanvaRen.UEM.SyncML.Generator.Interfaces
{
    public interface IPayloadGenerator
    {
        string GeneratePayload(WindowsApplication applicationEntity, List<WindowsApplication> applicationDependencies = null,
            PayloadExtendedProperties extendedProperties = null, WindowsApplication rollbackApplicationEntity = null);
    }
}
