/*
 * Copies a Device's public property values onto another Device by reflection. The two
 * serialized-list properties named in the skip list are left alone, and null source values leave
 * the destination value in place.
 */
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LanvaRen.UEM.DesiredStateManagement.Mapper
{
    public static class DevicesMapperExtensions
    {
        private static readonly List<string> PropertyNamesToSkip = new() { "SerializedParentOrganizationGroupUuids", "SerializedTagUuids" };

        public static void MapDeviceFrom(this Device destinationDevice, Device sourceDevice)
        {
            // Properties are taken from the destination's runtime type and read from the source.
            // Value-type properties are never null, so they always overwrite; a source int of 0
            // replaces a destination 5. A nullable value with no value boxes to null and is
            // skipped.
            foreach (var property in destinationDevice.GetType().GetProperties().Where(x=> !PropertyNamesToSkip.Contains(x.Name)))
            {
                var value = property.GetValue(sourceDevice);

                if (value != null)
                {
                    property.SetValue(destinationDevice, value);
                }
            }
        }
    }
}
