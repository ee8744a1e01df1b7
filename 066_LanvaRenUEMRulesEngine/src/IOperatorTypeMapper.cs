using System.Collections.Generic;
using LanvaRen.UEM.SchemaRegistry;

namespace LanvaRen.UEM.RulesEngine
{
    /// <summary>
    /// Maps a data type, optionally narrowed by a UemLogicalType, to the operators allowed for it.
    /// </summary>
    public interface IOperatorTypeMapper
    {
        /// <summary>
        /// returns all type maps (Operator + Type Pair)
        /// </summary>
        IList<OperatorTypeMap> GetAllTypeMaps();

        /// <summary>
        /// return the type map for given specific type(i.e string) and UemLogicalType(optional)
        /// For each Operator+Type OR additionally UemLogicalType method will return at most one entry
        /// </summary>
        OperatorTypeMap GetTypeMap(string type, UemLogicalType logicalType = default(UemLogicalType));
    }
}
