/*
 * Evaluates a rule expression tree against named property getters. Leaf nodes give values
 * directly: Symbol nodes are looked up by name, Literal nodes give their string, Integer nodes
 * give a ulong, and List nodes give their enumerable. Other nodes evaluate Left, and Right too
 * except for NOT. They then apply list containment, boolean AND/OR, or a comparison after coercing
 * right to left's type and parsing version strings. The bool return says whether evaluation could
 * be carried out at all. The rule outcome is in result, so most type mismatches return true with
 * result false.
 */
namespace EvviNo.Hub.SfdAgent.Deployment
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using EvviNo.Hub.SfdAgent.Diagnostics;
    using EvviNo.Hub.SfdAgent.Common.Converters;
    using EvviNo.Hub.SfdAgent.Common;
    
    /// <summary>
    /// Evaluates a PropertyRule Syntax Tree.
    /// </summary>
    public static class SyntaxTreeEvaluator
    {
        #region Methods

        /// <summary>
        /// Evaluates the specified property evaluation.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="result">The result.</param>
        /// <returns>
        /// true if rule condition is satisfied, false otherwise.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// properties
        /// or
        /// node
        /// </exception>
        public static bool Evaluate(TreeNode node, IDictionary<string, Func<object>> properties, out object result)
        {
            // Recursion passes a null child here too, so an operator node without its Left, or a
            // binary node without its Right, throws rather than returning false.
            if (node == null || properties == null)
            {
                Logger.TraceSource.Error($"Invalid Args. Tree IsNull: {node == null}, Properties IsNull: {properties == null}");
                throw new ArgumentNullException(node == null ? "node" : "properties");
            }

            if (node.Type == TokenAndNodeType.Symbol)
            {
                // A property missing from the bag fails the whole evaluation, rather than just
                // making the rule false.
                if (!properties.TryGetValue(node.GetValue(), out result))
                {
                    Logger.TraceSource.Error("Read from property bag failed for property " + node.GetValue());
                    return false;
                }

                return true;
            }

            if (node.Type == TokenAndNodeType.Literal)
            {
                result = node.GetValue();
                return true;
            }

            if (node.Type == TokenAndNodeType.Integer)
            {
                // The conversion goes through TreeNode.GetValue<ulong>, which logs and returns
                // false if Value cannot be cast.
                if (!node.GetValue(out ulong integerValue))
                {
                    result = null;
                    return false;
                }

                result = integerValue;
                return true;
            }

            if (node.Type == TokenAndNodeType.List)
            {
                if (!node.GetValues(out IEnumerable evaluatedValues))
                {
                    result = null;
                    return false;
                }

                result = evaluatedValues;
                return true;
            }

            // Every leaf type has returned by now, so anything left is an operator and needs a
            // Left subtree. A failing subtree fails every ancestor.
            if (!SyntaxTreeEvaluator.Evaluate(node.Left, properties, out object left))
            {
                result = null;
                return false;
            }

            // NOT uses only the Left operand, and Right is never evaluated for it.
            if (node.Type == TokenAndNodeType.OpNOT)
            {
                if (left.ChangeType(out bool notValue))
                {
                    result = !notValue;
                    return true;
                }

                result = null;
                return false;
            }

            object right;

            if (!SyntaxTreeEvaluator.Evaluate(node.Right, properties, out right))
            {
                result = null;
                return false;
            }

            // Empty value node
            bool isLeftNodeNull = node.Left != null
                ? node.Left.Type == TokenAndNodeType.Symbol && left is bool @boolLeft && !@boolLeft
                : true;

            // A side counts as missing when its node is absent, or when it is a Symbol whose value
            // came back as bool false.
            bool isRightNodeNull = node.Right != null
                ? node.Right.Type == TokenAndNodeType.Symbol && right is bool @boolRight && !@boolRight
                : true;

            // For the operators whose enum values fall between 3 and 8, having both sides missing
            // gives a false rule rather than an error.
            if ((int)node.Type >= 3 && (int)node.Type <= 8
                && isLeftNodeNull && isRightNodeNull)
            {
                Logger.TraceSource.Information("Both left and right symbols missing. Failing evaluation.");
                result = false;
                return true;
            }

            // compare list operator case
            if (left.IsEnumerable(out IEnumerable leftItems) && right.IsEnumerable(out IEnumerable rightItems)
                && node.Type == TokenAndNodeType.OpContains)
            {
                // Items are cast to string lazily, so a non-string item throws when IsSubsetOf
                // enumerates it. Right is tested as the subset of left.
                IEnumerable<string> leftItemsEnumerable = leftItems.Cast<string>();
                IEnumerable<string> rightItemsEnumerable = rightItems.Cast<string>();
                result = rightItemsEnumerable.IsSubsetOf(leftItemsEnumerable);
                return true;
            }

            if (node.Type == TokenAndNodeType.OpAND || node.Type == TokenAndNodeType.OpOR)
            {
                // Both subtrees were already evaluated, so AND/OR never short-circuit. If either
                // side is not convertible to bool, the rule is false but evaluation still
                // succeeds.
                if (left.ChangeType(out bool leftBool) && right.ChangeType(out bool rightBool))
                {
                    left = leftBool;
                    right = rightBool;
                    if (node.Type == TokenAndNodeType.OpAND)
                    {
                        result = leftBool && rightBool;
                        return true;
                    }
                    else if (node.Type == TokenAndNodeType.OpOR)
                    {
                        result = leftBool || rightBool;
                        return true;
                    }
                }

                Logger.TraceSource.Error($"ChangeType from {right?.GetType()}, {left?.GetType()} to bool failed");
                result = false;
                return true;
            }

            if (!left.TypeEquals(right))
            {
                // compare only single value type
                if (left.IsEnumerable(out leftItems) && !right.IsEnumerable(out IEnumerable _))
                {
                    // A list compared with a scalar is reduced to its single item before the
                    // comparison.
                    left = leftItems.SingleOrDefault();
                }

                if (right.IsEnumerable(out rightItems) && !left.IsEnumerable(out IEnumerable _))
                {
                    right = rightItems.SingleOrDefault();
                }

                // null check for the following operator types
                if ((int)node.Type >= 3 && (int)node.Type <= 8)
                {
                    // For example, a missing Symbol compared against the literal "0" makes the
                    // rule false, instead of being cast and compared.
                    if ((isLeftNodeNull && right as string == "0") ||
                        (isRightNodeNull && left as string == "0"))
                    {
                        Logger.TraceSource.Information("Failing evaluation since left or right side was missing and was compared to \"0\"");
                        result = false;
                        return true;
                    }
                }

                // cast to the same type as left.
                if (left == null || !right.TryCast(left.GetType(), out right))
                {
                    Logger.TraceSource.Information($"ChangeType from {right?.GetType()} to {left?.GetType()} failed");
                    result = false;
                    return true;
                }
            }

            // Comparing as Version orders components numerically: if "10.0" and "9.0" both parse,
            // 10.0 is greater, whereas an ordinal string comparison would put "10.0" first.
            if (VersionConverter.TryParse(left as string, out Version leftVersionParsed) &&
                VersionConverter.TryParse(right as string, out Version rightVersionParsed))
            {
                left = leftVersionParsed;
                right = rightVersionParsed;
                Logger.TraceSource.Verbose($"Comparing as Versions {{ {left}, {right} }}");
            }

            // Only IComparable values can reach the operator switch, and anything else makes the
            // rule false.
            if (!(left is IComparable leftComparable) || !(right is IComparable rightComparable))
            {
                Logger.TraceSource.Error($"Either {right?.GetType()} or {left?.GetType()} is not comparable.");
                result = false;
                return true;
            }

            int comparisonResult = leftComparable.CompareTo(rightComparable);
            switch (node.Type)
            {
                case TokenAndNodeType.OpAND:
                    result = left.CastTo<bool>() && right.CastTo<bool>();
                    break;
                case TokenAndNodeType.OpOR:
                    result = left.CastTo<bool>() || right.CastTo<bool>();
                    break;
                case TokenAndNodeType.OpGreaterThan:
                    result = comparisonResult == 1;
                    break;
                case TokenAndNodeType.OpLesserThan:
                    result = comparisonResult == -1;
                    break;
                case TokenAndNodeType.OpGreaterThanOrEqual:
                    result = comparisonResult >= 0;
                    break;
                case TokenAndNodeType.OpLesserThanOrEqual:
                    result = comparisonResult <= 0;
                    break;
                case TokenAndNodeType.OpEqual:
                    result = comparisonResult == 0;
                    break;
                case TokenAndNodeType.OpNotEqual:
                    result = comparisonResult != 0;
                    break;
                // An unknown operator is the one case here that reports evaluation failure rather
                // than a false rule.
                default:
                    Logger.TraceSource.Error(string.Format("Unexpected operator found. {0}", node.Type));
                    result = false;
                    return false;
            }

            return true;
        }
        #endregion
    }
}
