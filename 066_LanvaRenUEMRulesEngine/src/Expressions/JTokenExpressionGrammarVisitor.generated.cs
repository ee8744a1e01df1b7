/*
 * Turns a parse tree of the V2 rules grammar into a System.Linq.Expressions tree, visiting the
 * children of each node before the node itself. Comparison, like, intersects, in, contains, any,
 * all and not-null nodes pass their already visited children to the shared
 * JTokenExpressionBuilder. AND, OR, negation and parentheses are built directly with Expression
 * factory methods. Each negated operator wraps the builder's positive form in Expression.Not.
 * Literal leaves become typed constants, identifiers become named long parameters, and array
 * literals become array-initialisation expressions.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

using LanvaRen.UEM.Primitives;
using LanvaRen.UEM.RulesEngine.Grammar.V2;

using Antlr4.Runtime.Misc;

namespace LanvaRen.UEM.RulesEngine.Expressions
{
    internal sealed class JTokenExpressionGrammarVisitor :
        RulesEngineGrammarV2BaseVisitor<Expression>
    {
        /// <summary>
        /// The builder supplies the meaning of every operator; the visitor only hands it child
        /// expressions that are already converted.
        /// </summary>
        private readonly JTokenExpressionBuilder expressionBuilder;

        public JTokenExpressionGrammarVisitor(JTokenExpressionBuilder expressionBuilder)
        {
            this.expressionBuilder = expressionBuilder;
        }

        public override Expression VisitEqualRule([NotNull] RulesEngineGrammarV2Parser.EqualRuleContext context)
        {
            // Both children are visited before the builder runs, so it receives finished subtrees;
            // the same call with a different ExpressionType serves all six comparison rules.
            return expressionBuilder.EqualityExpression(ExpressionType.Equal, Visit(context.left), Visit(context.right));
        }
        public override Expression VisitNotEqualRule(RulesEngineGrammarV2Parser.NotEqualRuleContext context)
        {
            return expressionBuilder.EqualityExpression(ExpressionType.NotEqual, Visit(context.left), Visit(context.right));
        }
        public override Expression VisitLessThanRule(RulesEngineGrammarV2Parser.LessThanRuleContext context)
        {
            return expressionBuilder.EqualityExpression(ExpressionType.LessThan, Visit(context.left), Visit(context.right));
        }
        public override Expression VisitLessThanOrEqualRule([NotNull] RulesEngineGrammarV2Parser.LessThanOrEqualRuleContext context)
        {
            return expressionBuilder.EqualityExpression(ExpressionType.LessThanOrEqual, Visit(context.left), Visit(context.right));
        }
        public override Expression VisitGreaterThanRule([NotNull] RulesEngineGrammarV2Parser.GreaterThanRuleContext context)
        {
            return expressionBuilder.EqualityExpression(ExpressionType.GreaterThan, Visit(context.left), Visit(context.right));
        }
        public override Expression VisitGreaterThanOrEqual([NotNull] RulesEngineGrammarV2Parser.GreaterThanOrEqualContext context)
        {
            return expressionBuilder.EqualityExpression(ExpressionType.GreaterThanOrEqual, Visit(context.left), Visit(context.right));
        }
        public override Expression VisitAndAlsoRule([NotNull] RulesEngineGrammarV2Parser.AndAlsoRuleContext context)
        {
            // MakeBinary with AndAlso builds a short-circuit conjunction and throws at build time
            // unless both operands are bool or a type that defines the needed operators.
            return Expression.MakeBinary(ExpressionType.AndAlso, Visit(context.left), Visit(context.right));
        }
        public override Expression VisitOrElseRule([NotNull] RulesEngineGrammarV2Parser.OrElseRuleContext context)
        {
            // As with AND, the right operand runs only when the left one is false at run time.
            return Expression.MakeBinary(ExpressionType.OrElse, Visit(context.left), Visit(context.right));
        }
        public override Expression VisitAnyRule([NotNull] RulesEngineGrammarV2Parser.AnyRuleContext context)
        {
            // The identifier and the inner predicate are visited separately, and the builder
            // decides how the predicate applies to each element.
            return expressionBuilder.WhereAnyExpression(Visit(context.left), Visit(context.expression()));
        }
        public override Expression VisitAllRule([NotNull] RulesEngineGrammarV2Parser.AllRuleContext context)
        {
            return expressionBuilder.WhereAllExpression(Visit(context.left), Visit(context.expression()));
        }
        public override Expression VisitLikeRule([NotNull] RulesEngineGrammarV2Parser.LikeRuleContext context)
        {
            return expressionBuilder.Like(Visit(context.left), Visit(context.right));

        }

        public override Expression VisitNotLikeRule([NotNull] RulesEngineGrammarV2Parser.NotLikeRuleContext context)
        {
            // NOT LIKE is the negation of the builder's Like result, not a separate builder
            // method; NOT INTERSECTS, NOT IN and NOT CONTAINS below follow the same pattern.
            return Expression.Not(expressionBuilder.Like(Visit(context.left), Visit(context.right)));

        }

        public override Expression VisitIntersectsRule([NotNull] RulesEngineGrammarV2Parser.IntersectsRuleContext context)
        {
            return expressionBuilder.Intersects(Visit(context.left), Visit(context.right));

        }

        public override Expression VisitNotIntersectsRule([NotNull] RulesEngineGrammarV2Parser.NotIntersectsRuleContext context)
        {
            return Expression.Not(expressionBuilder.Intersects(Visit(context.left), Visit(context.right)));

        }

        public override Expression VisitInRule([NotNull] RulesEngineGrammarV2Parser.InRuleContext context)
        {
            return expressionBuilder.In(Visit(context.left), Visit(context.right));

        }
        public override Expression VisitNotInRule([NotNull] RulesEngineGrammarV2Parser.NotInRuleContext context)
        {
            return Expression.Not(expressionBuilder.In(Visit(context.left), Visit(context.right)));

        }

        public override Expression VisitContainsRule([NotNull] RulesEngineGrammarV2Parser.ContainsRuleContext context)
        {
            return expressionBuilder.Contains(Visit(context.left), Visit(context.right));

        }
        public override Expression VisitNotContainsRule([NotNull] RulesEngineGrammarV2Parser.NotContainsRuleContext context)
        {
            return Expression.Not(expressionBuilder.Contains(Visit(context.left), Visit(context.right)));

        }

        public override Expression VisitParseRules([NotNull] RulesEngineGrammarV2Parser.ParseRulesContext context)
        {
            return Visit(context.expression());
        }

        public override Expression VisitNegationRule([NotNull] RulesEngineGrammarV2Parser.NegationRuleContext context)
        {
            // Expression.Not gives logical negation for a bool operand and bitwise complement for
            // an integral one, so the result type follows the operand.
            return Expression.Not(Visit(context.right));
        }

        public override Expression VisitNotNullRule([NotNull] RulesEngineGrammarV2Parser.NotNullRuleContext context)
        {
            // NOT NULL has no builder method of its own; it compares the identifier with a null
            // constant, which Expression.Constant types as object.
            return expressionBuilder.BinaryExpression(
                ExpressionType.NotEqual,
                Visit(context.identifier()),
                Expression.Constant(null));
        }
        public override Expression VisitParenthesisRule([NotNull] RulesEngineGrammarV2Parser.ParenthesisRuleContext context)
        {
            // A block that holds one expression takes that expression's type and value, so
            // parentheses group terms without changing the result.
            return Expression.Block(Visit(context.expression()));
        }

        //LeafeNodes
        public override Expression VisitIdentifierRule([NotNull] RulesEngineGrammarV2Parser.IdentifierRuleContext context)
        {
            // Each occurrence creates a new ParameterExpression of type long named by the
            // identifier text, so two uses of one identifier are distinct objects that share only
            // the name.
            return Expression.Parameter(typeof(long), context.GetText());
        }

        public override Expression VisitArrayRule([NotNull] RulesEngineGrammarV2Parser.ArrayRuleContext context)
        {
            var items = context.literal().Select(item => Visit(item)).ToList();
            // The element type comes from the first item, or is long when the array is empty;
            // NewArrayInit throws if a later item's type cannot be assigned to it, so [1, 2.5]
            // fails while [1, 2] builds a long[].
            return Expression.NewArrayInit(items.FirstOrDefault()?.Type ?? typeof(long), items);
        }
        public override Expression VisitStringRule([NotNull] RulesEngineGrammarV2Parser.StringRuleContext context)
        {
            // The token's own quotes are removed, one at each end, so a string literal may be
            // written with either double or single quotes and quotes inside it are kept.
            var text = context.GetText();
            // For a token of four characters such as "ab", the substring starts at index 1 and
            // takes 2 characters, which gives ab.
            return Expression.Constant(text.Substring(1, text.Length - 2), typeof(string));
        }
        public override Expression VisitIntegerRule([NotNull] RulesEngineGrammarV2Parser.IntegerRuleContext context)
        {
            // long.Parse throws OverflowException for an integer outside the 64-bit range, such as
            // 9223372036854775808.
            return Expression.Constant(long.Parse(context.GetText()), typeof(long));
        }
        public override Expression VisitDecimalRule([NotNull] RulesEngineGrammarV2Parser.DecimalRuleContext context)
        {
            // double.Parse uses the invariant culture, so the point the grammar accepts is always
            // read as the decimal separator.
            return Expression.Constant(double.Parse(context.GetText(), CultureInfo.InvariantCulture), typeof(double));
        }
        public override Expression VisitTimestampRule([NotNull] RulesEngineGrammarV2Parser.TimestampRuleContext context)
        {
            // DateTimeOffset.Parse uses the current culture, and text that has no offset gets the
            // local time zone's offset.
            return Expression.Constant(DateTimeOffset.Parse(context.GetText()), typeof(DateTimeOffset));
        }
        public override Expression VisitUuidRule([NotNull] RulesEngineGrammarV2Parser.UuidRuleContext context)
        {
            // Whitespace at either end is trimmed before Guid.Parse, which throws FormatException
            // on a malformed value.
            return Expression.Constant(Guid.Parse(context.GetText().Trim()), typeof(Guid));
        }
        public override Expression VisitVersionRule([NotNull] RulesEngineGrammarV2Parser.VersionRuleContext context)
        {
            return Expression.Constant(new UemVersion(context.GetText()), typeof(UemVersion));
        }
        public override Expression VisitIpAddressV4Rule([NotNull] RulesEngineGrammarV2Parser.IpAddressV4RuleContext context)
        {
            return Expression.Constant(new IpV4(context.GetText().Replace("`", string.Empty).Trim()), typeof(IpV4));
        }
        public override Expression VisitBooleanTrueRule([NotNull] RulesEngineGrammarV2Parser.BooleanTrueRuleContext context)
        {
            return Expression.Constant(true);
        }
        public override Expression VisitBooleanFalseRule([NotNull] RulesEngineGrammarV2Parser.BooleanFalseRuleContext context)
        {
            return Expression.Constant(false);
        }
        public override Expression VisitNullRule([NotNull] RulesEngineGrammarV2Parser.NullRuleContext context)
        {
            // This constant is typed object, the same kind of null constant that NOT NULL compares
            // against.
            return Expression.Constant(null);
        }
    }

    internal static class WhereExpressionCounter
    {
        /// <summary>
        /// One process-wide value that any code in the assembly can read or set; the visitor
        /// neither reads nor writes it.
        /// </summary>
        public static int Count { set; get; }
    }
}
