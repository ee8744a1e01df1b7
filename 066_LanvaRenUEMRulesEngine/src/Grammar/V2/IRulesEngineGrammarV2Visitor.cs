namespace LanvaRen.UEM.RulesEngine.Grammar.V2
{
    using Antlr4.Runtime.Misc;
    using Antlr4.Runtime.Tree;

    /// <summary>
    /// This interface defines a complete generic visitor for a parse tree produced
    /// by <see cref="RulesEngineGrammarV2Parser"/>.
    /// </summary>
    /// <typeparam name="Result">The return type of the visit operation.</typeparam>
    [System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.1")]
    [System.CLSCompliant(false)]
    public interface IRulesEngineGrammarV2Visitor<Result> : IParseTreeVisitor<Result>
    {
        /// <summary>
        /// Visit a parse tree produced by <see cref="RulesEngineGrammarV2Parser.parseRules"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitParseRules([NotNull] RulesEngineGrammarV2Parser.ParseRulesContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>notEqualRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitNotEqualRule([NotNull] RulesEngineGrammarV2Parser.NotEqualRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>notInRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitNotInRule([NotNull] RulesEngineGrammarV2Parser.NotInRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>notContainsRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitNotContainsRule([NotNull] RulesEngineGrammarV2Parser.NotContainsRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>allRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitAllRule([NotNull] RulesEngineGrammarV2Parser.AllRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>likeRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitLikeRule([NotNull] RulesEngineGrammarV2Parser.LikeRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>inRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitInRule([NotNull] RulesEngineGrammarV2Parser.InRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>negationRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitNegationRule([NotNull] RulesEngineGrammarV2Parser.NegationRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>greaterThanOrEqual</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitGreaterThanOrEqual([NotNull] RulesEngineGrammarV2Parser.GreaterThanOrEqualContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>greaterThanRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitGreaterThanRule([NotNull] RulesEngineGrammarV2Parser.GreaterThanRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>lessThanRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitLessThanRule([NotNull] RulesEngineGrammarV2Parser.LessThanRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>lessThanOrEqualRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitLessThanOrEqualRule([NotNull] RulesEngineGrammarV2Parser.LessThanOrEqualRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>orElseRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitOrElseRule([NotNull] RulesEngineGrammarV2Parser.OrElseRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>anyRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitAnyRule([NotNull] RulesEngineGrammarV2Parser.AnyRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>notIntersectsRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitNotIntersectsRule([NotNull] RulesEngineGrammarV2Parser.NotIntersectsRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>containsRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitContainsRule([NotNull] RulesEngineGrammarV2Parser.ContainsRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>andAlsoRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitAndAlsoRule([NotNull] RulesEngineGrammarV2Parser.AndAlsoRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>intersectsRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitIntersectsRule([NotNull] RulesEngineGrammarV2Parser.IntersectsRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>notNullRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitNotNullRule([NotNull] RulesEngineGrammarV2Parser.NotNullRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>notLikeRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitNotLikeRule([NotNull] RulesEngineGrammarV2Parser.NotLikeRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>parenthesisRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitParenthesisRule([NotNull] RulesEngineGrammarV2Parser.ParenthesisRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>equalRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitEqualRule([NotNull] RulesEngineGrammarV2Parser.EqualRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>arrayRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitArrayRule([NotNull] RulesEngineGrammarV2Parser.ArrayRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>comparableLiteral</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.value"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitComparableLiteral([NotNull] RulesEngineGrammarV2Parser.ComparableLiteralContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>equalityOnlyLiteral</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.literal"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitEqualityOnlyLiteral([NotNull] RulesEngineGrammarV2Parser.EqualityOnlyLiteralContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>equalityAndPatternLiteral</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.literal"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitEqualityAndPatternLiteral([NotNull] RulesEngineGrammarV2Parser.EqualityAndPatternLiteralContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>integerRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.comparable"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitIntegerRule([NotNull] RulesEngineGrammarV2Parser.IntegerRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>decimalRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.comparable"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitDecimalRule([NotNull] RulesEngineGrammarV2Parser.DecimalRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>versionRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.comparable"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitVersionRule([NotNull] RulesEngineGrammarV2Parser.VersionRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>timestampRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.comparable"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitTimestampRule([NotNull] RulesEngineGrammarV2Parser.TimestampRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>ipAddressV4Rule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.comparable"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitIpAddressV4Rule([NotNull] RulesEngineGrammarV2Parser.IpAddressV4RuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>booleanTrueRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityOnly"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitBooleanTrueRule([NotNull] RulesEngineGrammarV2Parser.BooleanTrueRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>booleanFalseRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityOnly"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitBooleanFalseRule([NotNull] RulesEngineGrammarV2Parser.BooleanFalseRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>nullRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityOnly"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitNullRule([NotNull] RulesEngineGrammarV2Parser.NullRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>uuidRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityOnly"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitUuidRule([NotNull] RulesEngineGrammarV2Parser.UuidRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>stringRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityAndPattern"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitStringRule([NotNull] RulesEngineGrammarV2Parser.StringRuleContext context);
        /// <summary>
        /// Visit a parse tree produced by the <c>identifierRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityAndPattern"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitIdentifierRule([NotNull] RulesEngineGrammarV2Parser.IdentifierRuleContext context);
    }
}
