/*
 * Compiles rule text for JToken input into an interpreted expression tree rather than generated
 * code. ParseAndVisit parses with the V2 grammar, turns collected syntax errors into
 * RulesEngineGrammarException and visits the parse into an ExpressionTree. Both entry points reuse
 * it and return a closure that calls Evaluate on that tree for each input.
 * CompileExpressionWithAttributes also gathers the tree's attribute data once, at compile time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;
using LanvaRen.UEM.RulesEngine.Grammar;
using LanvaRen.UEM.RulesEngine.Grammar.V2;
using LanvaRen.UEM.RulesEngine.Transformer;
using FastExpressionCompiler;
using Newtonsoft.Json.Linq;
using System.Linq.Expressions;
using LanvaRen.UEM.RulesEngine.Expressions;
using LanvaRen.UEM.SchemaRegistry;
using LanvaRen.UEM.RulesEngine.QueryBuilder;

namespace LanvaRen.UEM.RulesEngine
{
    // ReSharper disable once UnusedMember.Global
    internal sealed class JTokenExpressionTreeRulesEngine : RulesEngineBase<JToken>, IJTokenRuleEngine
    {
        private readonly IRulesParserFactory<RulesEngineGrammarV2Parser> _parser;
        private readonly JTokenExpressionTreeGrammarVisitor _visitor;

        public JTokenExpressionTreeRulesEngine(IRulesParserFactory<RulesEngineGrammarV2Parser> parser, JTokenExpressionTreeGrammarVisitor visitor)
        {
            _parser = parser;
            _visitor = visitor;
        }

        public CompileExpressionWithAttributesResult CompileExpressionWithAttributes(string expression)
        {
            var visitedExpression = ParseAndVisit(expression);
            // Collected once here, so the attribute data is available before any input is
            // evaluated.
            var attributeResult = visitedExpression.CollectAttributes();

            return new CompileExpressionWithAttributesResult(
                (ctx, accessCache, logger) => visitedExpression.Evaluate(ctx, accessCache, logger),
                attributeResult.AttributeValues,
                attributeResult.CollectionPredicateGroups);
        }

        protected override Func<JToken, IDictionary<string, object>, IEvaluationDebugLogger, bool> CompileExpression(string expression)
        {
            var visitedExpression = ParseAndVisit(expression);
            return (ctx, accessCache, logger) => visitedExpression.Evaluate(ctx, accessCache, logger);
        }

        private ExpressionTree<JToken, JArray> ParseAndVisit(string expression)
        {
            var reParser = _parser.CreateParser(expression);
            var errors = new RulesEngineGrammerErrorListener();
            // The listener must be attached before parseRules, because syntax errors are reported
            // while parsing.
            reParser.AddErrorListener(errors);

            var parsedExpression = reParser.parseRules();
            var validationErrors = errors.Errors;

            // A non-null Errors means the listener recorded syntax errors, so compilation stops
            // before a partial parse is visited.
            if (validationErrors != null)
            {
                throw new RulesEngineGrammarException(validationErrors, null);
            }

            // The whole parseRules context is visited here, not just its first child as in
            // ConditionTreeParser.
            return _visitor.Visit(parsedExpression);
        }
    }
}
