namespace LanvaRen.UEM.RulesEngine.Grammar.V2
{
    using Antlr4.Runtime.Misc;
    using IParseTreeListener = Antlr4.Runtime.Tree.IParseTreeListener;

    /// <summary>
    /// This interface defines a complete listener for a parse tree produced by
    /// <see cref="RulesEngineGrammarV2Parser"/>.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.1")]
    [System.CLSCompliant(false)]
    public interface IRulesEngineGrammarV2Listener : IParseTreeListener
    {
        /// <summary>
        /// Enter a parse tree produced by <see cref="RulesEngineGrammarV2Parser.parseRules"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterParseRules([NotNull] RulesEngineGrammarV2Parser.ParseRulesContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="RulesEngineGrammarV2Parser.parseRules"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitParseRules([NotNull] RulesEngineGrammarV2Parser.ParseRulesContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>notEqualRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterNotEqualRule([NotNull] RulesEngineGrammarV2Parser.NotEqualRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>notEqualRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitNotEqualRule([NotNull] RulesEngineGrammarV2Parser.NotEqualRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>notInRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterNotInRule([NotNull] RulesEngineGrammarV2Parser.NotInRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>notInRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitNotInRule([NotNull] RulesEngineGrammarV2Parser.NotInRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>notContainsRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterNotContainsRule([NotNull] RulesEngineGrammarV2Parser.NotContainsRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>notContainsRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitNotContainsRule([NotNull] RulesEngineGrammarV2Parser.NotContainsRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>allRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterAllRule([NotNull] RulesEngineGrammarV2Parser.AllRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>allRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitAllRule([NotNull] RulesEngineGrammarV2Parser.AllRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>likeRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterLikeRule([NotNull] RulesEngineGrammarV2Parser.LikeRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>likeRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitLikeRule([NotNull] RulesEngineGrammarV2Parser.LikeRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>inRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterInRule([NotNull] RulesEngineGrammarV2Parser.InRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>inRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitInRule([NotNull] RulesEngineGrammarV2Parser.InRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>negationRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterNegationRule([NotNull] RulesEngineGrammarV2Parser.NegationRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>negationRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitNegationRule([NotNull] RulesEngineGrammarV2Parser.NegationRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>greaterThanOrEqual</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterGreaterThanOrEqual([NotNull] RulesEngineGrammarV2Parser.GreaterThanOrEqualContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>greaterThanOrEqual</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitGreaterThanOrEqual([NotNull] RulesEngineGrammarV2Parser.GreaterThanOrEqualContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>greaterThanRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterGreaterThanRule([NotNull] RulesEngineGrammarV2Parser.GreaterThanRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>greaterThanRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitGreaterThanRule([NotNull] RulesEngineGrammarV2Parser.GreaterThanRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>lessThanRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterLessThanRule([NotNull] RulesEngineGrammarV2Parser.LessThanRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>lessThanRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitLessThanRule([NotNull] RulesEngineGrammarV2Parser.LessThanRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>lessThanOrEqualRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterLessThanOrEqualRule([NotNull] RulesEngineGrammarV2Parser.LessThanOrEqualRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>lessThanOrEqualRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitLessThanOrEqualRule([NotNull] RulesEngineGrammarV2Parser.LessThanOrEqualRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>orElseRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterOrElseRule([NotNull] RulesEngineGrammarV2Parser.OrElseRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>orElseRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitOrElseRule([NotNull] RulesEngineGrammarV2Parser.OrElseRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>anyRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterAnyRule([NotNull] RulesEngineGrammarV2Parser.AnyRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>anyRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitAnyRule([NotNull] RulesEngineGrammarV2Parser.AnyRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>notIntersectsRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterNotIntersectsRule([NotNull] RulesEngineGrammarV2Parser.NotIntersectsRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>notIntersectsRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitNotIntersectsRule([NotNull] RulesEngineGrammarV2Parser.NotIntersectsRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>containsRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterContainsRule([NotNull] RulesEngineGrammarV2Parser.ContainsRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>containsRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitContainsRule([NotNull] RulesEngineGrammarV2Parser.ContainsRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>andAlsoRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterAndAlsoRule([NotNull] RulesEngineGrammarV2Parser.AndAlsoRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>andAlsoRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitAndAlsoRule([NotNull] RulesEngineGrammarV2Parser.AndAlsoRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>intersectsRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterIntersectsRule([NotNull] RulesEngineGrammarV2Parser.IntersectsRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>intersectsRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitIntersectsRule([NotNull] RulesEngineGrammarV2Parser.IntersectsRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>notNullRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterNotNullRule([NotNull] RulesEngineGrammarV2Parser.NotNullRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>notNullRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitNotNullRule([NotNull] RulesEngineGrammarV2Parser.NotNullRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>notLikeRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterNotLikeRule([NotNull] RulesEngineGrammarV2Parser.NotLikeRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>notLikeRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitNotLikeRule([NotNull] RulesEngineGrammarV2Parser.NotLikeRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>parenthesisRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterParenthesisRule([NotNull] RulesEngineGrammarV2Parser.ParenthesisRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>parenthesisRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitParenthesisRule([NotNull] RulesEngineGrammarV2Parser.ParenthesisRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>equalRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterEqualRule([NotNull] RulesEngineGrammarV2Parser.EqualRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>equalRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitEqualRule([NotNull] RulesEngineGrammarV2Parser.EqualRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>arrayRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterArrayRule([NotNull] RulesEngineGrammarV2Parser.ArrayRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>arrayRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitArrayRule([NotNull] RulesEngineGrammarV2Parser.ArrayRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>comparableLiteral</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.value"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterComparableLiteral([NotNull] RulesEngineGrammarV2Parser.ComparableLiteralContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>comparableLiteral</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.value"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitComparableLiteral([NotNull] RulesEngineGrammarV2Parser.ComparableLiteralContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>equalityOnlyLiteral</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.literal"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterEqualityOnlyLiteral([NotNull] RulesEngineGrammarV2Parser.EqualityOnlyLiteralContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>equalityOnlyLiteral</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.literal"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitEqualityOnlyLiteral([NotNull] RulesEngineGrammarV2Parser.EqualityOnlyLiteralContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>equalityAndPatternLiteral</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.literal"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterEqualityAndPatternLiteral([NotNull] RulesEngineGrammarV2Parser.EqualityAndPatternLiteralContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>equalityAndPatternLiteral</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.literal"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitEqualityAndPatternLiteral([NotNull] RulesEngineGrammarV2Parser.EqualityAndPatternLiteralContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>integerRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.comparable"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterIntegerRule([NotNull] RulesEngineGrammarV2Parser.IntegerRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>integerRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.comparable"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitIntegerRule([NotNull] RulesEngineGrammarV2Parser.IntegerRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>decimalRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.comparable"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterDecimalRule([NotNull] RulesEngineGrammarV2Parser.DecimalRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>decimalRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.comparable"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitDecimalRule([NotNull] RulesEngineGrammarV2Parser.DecimalRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>versionRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.comparable"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterVersionRule([NotNull] RulesEngineGrammarV2Parser.VersionRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>versionRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.comparable"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitVersionRule([NotNull] RulesEngineGrammarV2Parser.VersionRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>timestampRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.comparable"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterTimestampRule([NotNull] RulesEngineGrammarV2Parser.TimestampRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>timestampRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.comparable"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitTimestampRule([NotNull] RulesEngineGrammarV2Parser.TimestampRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>ipAddressV4Rule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.comparable"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterIpAddressV4Rule([NotNull] RulesEngineGrammarV2Parser.IpAddressV4RuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>ipAddressV4Rule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.comparable"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitIpAddressV4Rule([NotNull] RulesEngineGrammarV2Parser.IpAddressV4RuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>booleanTrueRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityOnly"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterBooleanTrueRule([NotNull] RulesEngineGrammarV2Parser.BooleanTrueRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>booleanTrueRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityOnly"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitBooleanTrueRule([NotNull] RulesEngineGrammarV2Parser.BooleanTrueRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>booleanFalseRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityOnly"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterBooleanFalseRule([NotNull] RulesEngineGrammarV2Parser.BooleanFalseRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>booleanFalseRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityOnly"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitBooleanFalseRule([NotNull] RulesEngineGrammarV2Parser.BooleanFalseRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>nullRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityOnly"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterNullRule([NotNull] RulesEngineGrammarV2Parser.NullRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>nullRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityOnly"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitNullRule([NotNull] RulesEngineGrammarV2Parser.NullRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>uuidRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityOnly"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterUuidRule([NotNull] RulesEngineGrammarV2Parser.UuidRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>uuidRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityOnly"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitUuidRule([NotNull] RulesEngineGrammarV2Parser.UuidRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>stringRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityAndPattern"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterStringRule([NotNull] RulesEngineGrammarV2Parser.StringRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>stringRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityAndPattern"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitStringRule([NotNull] RulesEngineGrammarV2Parser.StringRuleContext context);
        /// <summary>
        /// Enter a parse tree produced by the <c>identifierRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityAndPattern"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterIdentifierRule([NotNull] RulesEngineGrammarV2Parser.IdentifierRuleContext context);
        /// <summary>
        /// Exit a parse tree produced by the <c>identifierRule</c>
        /// labeled alternative in <see cref="RulesEngineGrammarV2Parser.equalityAndPattern"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitIdentifierRule([NotNull] RulesEngineGrammarV2Parser.IdentifierRuleContext context);
    }
}
