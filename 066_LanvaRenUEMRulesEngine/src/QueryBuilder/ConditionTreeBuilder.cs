/*
 * Collects the parts of one ConditionTree node through chained setter calls, each of which stores
 * one value and returns the same builder, and then copies them into a new tree with Build. Fields
 * that are never set stay at their defaults (null, or false for parenthesized), so value-only
 * leaves and AND/OR nodes can each set only what they need.
 */
namespace LanvaRen.UEM.RulesEngine.QueryBuilder;

using LanvaRen.UEM.RulesEngine.Enums;

internal class ConditionTreeBuilder
{
    private ConditionTree left;
    private ConditionTree right;
    private object value;
    /// <summary>
    /// Holds the comparison Operator; the LogicOperator for AND/OR nodes is kept in condition, and
    /// Build maps each to its matching ConditionTree property.
    /// </summary>
    private Operator? logicalOperator;
    private LogicOperator? condition;
    private string attribute;
    private bool parenthesized;

    public static ConditionTreeBuilder CreateNew()
    {
        return new ConditionTreeBuilder();
    }

    public ConditionTreeBuilder Operator(Operator? logicalOperator)
    {
        this.logicalOperator = logicalOperator;
        return this;
    }

    public ConditionTreeBuilder Condition(LogicOperator? condition)
    {
        this.condition = condition;
        return this;
    }

    public ConditionTreeBuilder Attribute(string attribute)
    {
        this.attribute = attribute;
        return this;
    }

    public ConditionTreeBuilder Value(object value)
    {
        this.value = value;
        return this;
    }

    public ConditionTreeBuilder Parenthesized(bool parenthesized)
    {
        this.parenthesized = parenthesized;
        return this;
    }

    public ConditionTreeBuilder Left(ConditionTree left)
    {
        this.left = left;
        return this;
    }

    public ConditionTreeBuilder Right(ConditionTree right)
    {
        this.right = right;
        return this;
    }

    /// <summary>
    /// Reads the fields as they are at call time, so each call returns a new ConditionTree and
    /// later setter calls do not change trees already built.
    /// </summary>
    public ConditionTree Build()
    {
        return new ConditionTree
        {
            Left = left,
            Right = right,
            Attribute = attribute,
            Value = value,
            Condition = condition,
            Parenthesized = parenthesized,
            Operator = logicalOperator
        };
    }
}
