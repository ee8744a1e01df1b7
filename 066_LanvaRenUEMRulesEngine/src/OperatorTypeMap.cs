/*
 * A data holder pairing a type name and a UemLogicalType with two operator arrays, Operators and
 * ArrayOperators.
 */
using LanvaRen.UEM.RulesEngine.Enums;
using LanvaRen.UEM.SchemaRegistry;

namespace LanvaRen.UEM.RulesEngine
{
    public class OperatorTypeMap
    {
        public string   Type           { get; set; }
        public UemLogicalType    UemLogicalType { get; set; }
        public Operator[] Operators      { get; set; }
        public Operator[] ArrayOperators { get; set; }
    }
}
