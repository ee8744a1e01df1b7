/*
 * Builds OperatorTypeMap objects, listing the operators and array operators allowed for a schema
 * type and optional logical type, from the embedded operator_type_map_v2.json resource. Only the
 * raw resource text is cached, so each GetAllTypeMaps or GetTypeMap call passes it to the
 * subclass's GetSchemaRegistryMaps for parsing, then converts entries through
 * MapToOperatorTypeMap. GetTypeMap demands exactly one matching entry and reports anything else as
 * SchemaRegistryMapperException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LanvaRen.UEM.RulesEngine.Enums;
using LanvaRen.UEM.SchemaRegistry;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;


namespace LanvaRen.UEM.RulesEngine.Mapper
{
    internal abstract class SchemaRegistryMapper: IOperatorTypeMapper
    {
        private readonly IMemoryCache memoryCache;

        /// <summary>
        /// Called again on every lookup, so the parsing cost recurs each time.
        /// </summary>
        internal abstract List<SchemaRegistryMap> GetSchemaRegistryMaps(string operatorRawMap);

        protected SchemaRegistryMapper(IMemoryCache memoryCache = null)
        {
            // A size limit makes MemoryCache require a Size on each entry; LoadOperatorTypeMap
            // sets Size to 1 for its single entry.
            this.memoryCache = memoryCache ?? new MemoryCache(new MemoryCacheOptions()
            {
                SizeLimit = 1024,
                CompactionPercentage = .05
            });
        }

        public IList<OperatorTypeMap> GetAllTypeMaps()
        {
            string operatorRawMap = LoadOperatorTypeMap();
            var schemaRegistryMaps = GetSchemaRegistryMaps(operatorRawMap);

            var maps = new List<OperatorTypeMap>();
            foreach (var map in schemaRegistryMaps)
            {
                maps.Add(MapToOperatorTypeMap(map));
            }

            return maps;
        }

        public OperatorTypeMap GetTypeMap(string type, UemLogicalType logicalType = UemLogicalType.NONE)
        {
            string operatorRawMap = LoadOperatorTypeMap();
            var schemaRegistryMaps = GetSchemaRegistryMaps(operatorRawMap);

            SchemaRegistryMap typeMap = null;
            try
            {
                if (logicalType != UemLogicalType.NONE)
                {
                    // Single throws InvalidOperationException for zero or several matches, which
                    // the catch turns into an InvalidType error; the entry's LogicalType must
                    // parse to exactly the requested enum value.
                    typeMap = schemaRegistryMaps?.Single(map => string.Equals(map.Type, type) && Enum.TryParse(map.LogicalType, out UemLogicalType mapLogicalType) && mapLogicalType == logicalType);
                }
                else
                {
                    // Without a requested logical type, only entries whose LogicalType is null or
                    // empty qualify.
                    typeMap = schemaRegistryMaps?.Single(map => string.Equals(map.Type, type) && string.IsNullOrEmpty(map.LogicalType));
                }
            }
            catch (InvalidOperationException)
            {
                throw new SchemaRegistryMapperException($"Could not find mapping for type: {type} with logicalType: {logicalType} in SchemaRegistry operator-type map.", SchemaRegistryMapperErrorCodes.InvalidType);
            }

            return MapToOperatorTypeMap(typeMap);
        }

        private string LoadOperatorTypeMap()
        {
            // Taking the text before the first dot yields "operator_type_map_v2", giving the key
            // "schemaregistry.mapping:operator_type_map_v2".
            var defVersion = "operator_type_map_v2.json".Split('.')[0];
            var operatorRawMap = memoryCache.GetOrCreate($"schemaregistry.mapping:{defVersion}", entry =>
            {
                var opMap = ReadEmbeddedResource("operator_type_map_v2.json");
                entry.Value = opMap;
                entry.Size = 1;
                return opMap;
            });

            return operatorRawMap;
        }

        private OperatorTypeMap MapToOperatorTypeMap(SchemaRegistryMap mapping)
        {
            OperatorTypeMap typeMap = new OperatorTypeMap();
            typeMap.Type = mapping.Type;
            // Enum.Parse throws ArgumentException for a name that is no Operator member; a null
            // list stays null.
            typeMap.Operators = mapping.Operators?.Select(op => (Operator)Enum.Parse(typeof(Operator), op)).ToArray();
            typeMap.ArrayOperators = mapping.ArrayOperators?.Select(op => (Operator)Enum.Parse(typeof(Operator), op)).ToArray();
            typeMap.UemLogicalType = mapping.LogicalType == null ? UemLogicalType.NONE : (UemLogicalType)Enum.Parse(typeof(UemLogicalType), mapping.LogicalType);
            return typeMap;
        }

        internal static string ReadEmbeddedResource(string resourceName)
        {
            var assembly = typeof(SchemaRegistryMapper).Assembly;
            // Exactly one manifest name may contain the given text; a missing stream reads as an
            // empty string through Stream.Null.
            string resource = assembly.GetManifestResourceNames().Single(name => name.Contains(resourceName));
            using (var stream = new StreamReader(assembly.GetManifestResourceStream(resource) ?? Stream.Null))
            {
                return stream.ReadToEnd();
            }
        }
    }
}
