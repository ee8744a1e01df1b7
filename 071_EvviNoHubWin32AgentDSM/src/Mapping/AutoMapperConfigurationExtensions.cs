/*
 * Caps the recursion depth of every map in an AutoMapper configuration at 64 levels, which stops
 * deeply nested or cyclic object graphs from recursing without bound.
 */
using AutoMapper;

namespace EvviNo.Hub.Win32Agent.DSM.Mapping
{
    public static class AutoMapperConfigurationExtensions
    {
        public const int DefaultMaxMappingDepth = 64;

        public static void ApplyDefaultMaxDepth(this IMapperConfigurationExpression configuration)
        {
            configuration.ForAllMaps((_, mapping) => mapping.MaxDepth(DefaultMaxMappingDepth));
        }
    }
}
