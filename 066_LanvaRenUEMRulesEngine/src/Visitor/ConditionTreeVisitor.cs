/*
 * Walks a parse tree from the V2 rules grammar and returns a ConditionTree for each rule node.
 * Each literal rule returns a leaf that carries only a Value. Each comparison rule returns a leaf
 * with an Operator, the raw text of its left side as Attribute, and the Value of its visited right
 * side. AND and OR rules return inner nodes that have Left, Right and Condition set but no
 * Operator or Attribute. Parentheses set a flag on the inner node, and arrays gather literal
 * values into one list.
 */
using Antlr4.Runtime.Misc;
using LanvaRen.UEM.RulesEngine.Grammar.V2;
using LanvaRen.UEM.RulesEngine.QueryBuilder;
using System;
using System.Globalization;
using System.Linq;

namespace LanvaRen.UEM.RulesEngine.Visitor;

public sealed class ConditionTreeVisitor : RulesEngineGrammarV2BaseVisitor<ConditionTree>
{
    /// <summary>
    /// Only the Value of the visited right side is kept, so for a right side of 'abc' the leaf gets
    /// the Value abc from VisitStringRule. The left side is never visited and is used as text only.
    /// </summary>
    public override ConditionTree VisitEqualRule([NotNull] RulesEngineGrammarV2Parser.EqualRuleContext context) =>
        ConditionTreeBuilder.CreateNew()
                            .Operator(Enums.Operator.Equals)
                            .Attribute(context.left.GetText())
                            .Value(Visit(context.right).Value)
                            .Build();

    /// <summary>
    /// Built the same way as VisitEqualRule; only the Operator differs, as in each comparison rule
    /// below.
    /// </summary>
    public override ConditionTree VisitNotEqualRule(RulesEngineGrammarV2Parser.NotEqualRuleContext context) =>
        ConditionTreeBuilder.CreateNew()
                            .Operator(Enums.Operator.Not_Equals)
                            .Attribute(context.left.GetText())
                            .Value(Visit(context.right).Value)
                            .Build();

    public override ConditionTree VisitLessThanRule(RulesEngineGrammarV2Parser.LessThanRuleContext context) =>
        ConditionTreeBuilder.CreateNew()
                                .Operator(Enums.Operator.Less_Than)
                                .Attribute(context.left.GetText())
                                .Value(Visit(context.right).Value)
                                .Build();

    public override ConditionTree VisitLessThanOrEqualRule([NotNull] RulesEngineGrammarV2Parser.LessThanOrEqualRuleContext context) =>
        ConditionTreeBuilder.CreateNew()
                                .Operator(Enums.Operator.Less_Than_Or_Equals)
                                .Attribute(context.left.GetText())
                                .Value(Visit(context.right).Value)
                                .Build();

    public override ConditionTree VisitGreaterThanRule([NotNull] RulesEngineGrammarV2Parser.GreaterThanRuleContext context) =>
        ConditionTreeBuilder.CreateNew()
                                .Operator(Enums.Operator.Greater_Than)
                                .Attribute(context.left.GetText())
                                .Value(Visit(context.right).Value)
                                .Build();

    public override ConditionTree VisitGreaterThanOrEqual([NotNull] RulesEngineGrammarV2Parser.GreaterThanOrEqualContext context) =>
        ConditionTreeBuilder.CreateNew()
                                .Operator(Enums.Operator.Greater_Than_Or_Equals)
                                .Attribute(context.left.GetText())
                                .Value(Visit(context.right).Value)
                                .Build();

    /// <summary>
    /// Left is visited before right, so nested nodes are built in source order; the order of the
    /// Right and Left setter calls has no effect because Build reads both.
    /// </summary>
    public override ConditionTree VisitAndAlsoRule([NotNull] RulesEngineGrammarV2Parser.AndAlsoRuleContext context)
    {
        var left = Visit(context.left);
        var right = Visit(context.right);
        return ConditionTreeBuilder.CreateNew()
                                    .Condition(Enums.LogicOperator.AND)
                                    .Right(right)
                                    .Left(left)
                                    .Build();
    }

    /// <summary>
    /// Same shape as VisitAndAlsoRule, with Condition set to OR.
    /// </summary>
    public override ConditionTree VisitOrElseRule([NotNull] RulesEngineGrammarV2Parser.OrElseRuleContext context)
    {
        var left = Visit(context.left);
        var right = Visit(context.right);
        return ConditionTreeBuilder.CreateNew()
                                    .Condition(Enums.LogicOperator.OR)
                                    .Right(right)
                                    .Left(left)
                                    .Build();
    }

    /// <summary>
    /// The right side's Value is stored whatever its type, so it may be a single literal or the
    /// list built by VisitArrayRule.
    /// </summary>
    public override ConditionTree VisitIntersectsRule([NotNull] RulesEngineGrammarV2Parser.IntersectsRuleContext context) =>
        ConditionTreeBuilder.CreateNew()
                            .Operator(Enums.Operator.Intersects)
                            .Attribute(context.left.GetText())
                            .Value(Visit(context.right).Value)
                            .Build();

    public override ConditionTree VisitNotIntersectsRule([NotNull] RulesEngineGrammarV2Parser.NotIntersectsRuleContext context) =>
        ConditionTreeBuilder.CreateNew()
                            .Operator(Enums.Operator.Not_Intersects)
                            .Attribute(context.left.GetText())
                            .Value(Visit(context.right).Value)
                            .Build();

    /// <summary>
    /// As with Intersects, the right side's Value is taken as is, list or single literal.
    /// </summary>
    public override ConditionTree VisitInRule([NotNull] RulesEngineGrammarV2Parser.InRuleContext context) =>
        ConditionTreeBuilder.CreateNew()
                                .Operator(Enums.Operator.In)
                                .Attribute(context.left.GetText())
                                .Value(Visit(context.right).Value)
                                .Build();

    public override ConditionTree VisitNotInRule([NotNull] RulesEngineGrammarV2Parser.NotInRuleContext context) =>
        ConditionTreeBuilder.CreateNew()
                                .Operator(Enums.Operator.Not_In)
                                .Attribute(context.left.GetText())
                                .Value(Visit(context.right).Value)
                                .Build();

    public override ConditionTree VisitContainsRule([NotNull] RulesEngineGrammarV2Parser.ContainsRuleContext context) =>
        ConditionTreeBuilder.CreateNew()
                                .Operator(Enums.Operator.Contains)
                                .Attribute(context.left.GetText())
                                .Value(Visit(context.right).Value)
                                .Build();

    public override ConditionTree VisitNotContainsRule([NotNull] RulesEngineGrammarV2Parser.NotContainsRuleContext context) =>
        ConditionTreeBuilder.CreateNew()
                                .Operator(Enums.Operator.Not_Contains)
                                .Attribute(context.left.GetText())
                                .Value(Visit(context.right).Value)
                                .Build();

    /// <summary>
    /// children[1] is the node between the opening and closing tokens. The flag is set on that node
    /// itself instead of adding a wrapper level, so nested parentheses around the same expression
    /// leave a single flagged node.
    /// </summary>
    public override ConditionTree VisitParenthesisRule([NotNull] RulesEngineGrammarV2Parser.ParenthesisRuleContext context)
    {
        var result = Visit(context.children[1]);

        result.Parenthesized = true;

        return result;
    }

    public override ConditionTree VisitArrayRule([NotNull] RulesEngineGrammarV2Parser.ArrayRuleContext context)
    {
        // Each literal is visited for its Value, so the result is a List<object>. For example, [1,
        // 'a'] gives 1L and "a", a null literal adds a null entry, and an empty array gives an
        // empty list.
        var arr = context.literal()
                            .Select(item => Visit(item).Value)
                            .ToList();

        return ConditionTreeBuilder.CreateNew()
                                .Value(arr)
                                .Build();
    }

    /// <summary>
    /// One matching quote is removed from each end, so either quote style works, and quote
    /// characters at the ends of the content are kept, so "'x'" becomes 'x'.
    /// </summary>
    public override ConditionTree VisitStringRule([NotNull] RulesEngineGrammarV2Parser.StringRuleContext context)
    {
        var text = context.GetText();
        // Text shorter than two characters, or with different quotes at each end such as 'abc", is
        // kept whole, quotes included.
        var str = text.Length >= 2 && (text[0] == '"' || text[0] == '\'') && text[text.Length - 1] == text[0]
                        ? text.Substring(1, text.Length - 2)
                        : text;

        return ConditionTreeBuilder.CreateNew()
                                    .Value(str)
                                    .Build();
    }

    public override ConditionTree VisitIntegerRule([NotNull] RulesEngineGrammarV2Parser.IntegerRuleContext context)
    {
        // Integers are always stored as long, never as int. long.Parse throws OverflowException
        // for digits outside the long range and uses the current culture.
        var value = long.Parse(context.GetText());
        return ConditionTreeBuilder.CreateNew()
                                        .Value(value)
                                        .Build();
    }

    /// <summary>
    /// double.Parse uses the invariant culture, so the decimal separator is always a period,
    /// whatever the server culture.
    /// </summary>
    public override ConditionTree VisitDecimalRule([NotNull] RulesEngineGrammarV2Parser.DecimalRuleContext context)
    {
        // The value is a double, not a decimal, so 0.1 is stored as the nearest binary double.
        var value = double.Parse(context.GetText(), CultureInfo.InvariantCulture);

        return ConditionTreeBuilder.CreateNew()
                                        .Value(value)
                                        .Build();
    }

    public override ConditionTree VisitUuidRule([NotNull] RulesEngineGrammarV2Parser.UuidRuleContext context)
    {
        // Trim drops surrounding whitespace first. Guid.Parse accepts the standard forms, with or
        // without hyphens or braces, and throws FormatException for anything else.
        var uuid = Guid.Parse(context.GetText().Trim());

        return ConditionTreeBuilder.CreateNew()
                                   .Value(uuid)
                                   .Build();
    }

    public override ConditionTree VisitBooleanTrueRule([NotNull] RulesEngineGrammarV2Parser.BooleanTrueRuleContext context) =>
        ConditionTreeBuilder.CreateNew()
                                .Value(true)
                                .Build();

    public override ConditionTree VisitBooleanFalseRule([NotNull] RulesEngineGrammarV2Parser.BooleanFalseRuleContext context) =>
        ConditionTreeBuilder.CreateNew()
                                        .Value(false)
                                        .Build();

    public override ConditionTree VisitVersionRule([NotNull] RulesEngineGrammarV2Parser.VersionRuleContext context)
    {
        // The Version constructor needs two to four numeric parts. For example, "1.2.3" gives
        // Major 1, Minor 2, Build 3 and Revision -1, while "1" throws ArgumentException.
        return ConditionTreeBuilder.CreateNew()
                                        .Value(new Version(context.GetText()))
                                        .Build();
    }

    /// <summary>
    /// The result is a leaf whose Value is null, with no other field set, the same as an empty
    /// builder's Build.
    /// </summary>
    public override ConditionTree VisitNullRule([NotNull] RulesEngineGrammarV2Parser.NullRuleContext context) =>
        ConditionTreeBuilder.CreateNew()
                                        .Value(null)
                                        .Build();
}
