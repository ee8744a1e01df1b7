/*
 * A node of a binary condition tree. A node with an Attribute becomes a comparison using Operator
 * and Value, a node with a Condition joins Left and Right, and Parenthesized marks explicit
 * grouping.
 */
using LanvaRen.UEM.RulesEngine.Enums;

namespace LanvaRen.UEM.RulesEngine
{
    public class ConditionTree
    {
        public ConditionTree Left          { get; set; }
        public ConditionTree Right         { get; set; }
        public object      Value         { get; set; }
        public Operator?   Operator      { get; set; }
        public LogicOperator?       Condition     { get; set; }
        public string        Attribute     { get; set; }
        public bool          Parenthesized { get; set; }
    }
}
