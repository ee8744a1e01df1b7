/*
 * Compiles rule text for System.Text.Json JsonElement input. It parses the text with the V2
 * grammar, rejects syntax errors with RulesEngineGrammarException, and visits the parse into an
 * expression tree object that is interpreted on each call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;
using LanvaRen.UEM.RulesEngine.Grammar;
using LanvaRen.UEM.RulesEngine.Grammar.V2;
using LanvaRen.UEM.RulesEngine.Transformer;
using FastExpressionCompiler;
using System.Linq.Expressions;
using System.Text.Json;
using LanvaRen.UEM.RulesEngine.Expressions;
using LanvaRen.UEM.SchemaRegistry;
using LanvaRen.UEM.RulesEngine.QueryBuilder;

namespace LanvaRen.UEM.RulesEngine
{
    // ReSharper disable once UnusedMember.Global
    internal sealed class JsonElementExpressionTreeRulesEngine : RulesEngineBase<JsonElement>, IJsonElementRuleEngine
    {
        private readonly IRulesParserFactory<RulesEngineGrammarV2Parser> _parser;
        private readonly JsonElementExpressionTreeGrammarVisitor _visitor;

        public JsonElementExpressionTreeRulesEngine(IRulesParserFactory<RulesEngineGrammarV2Parser> parser, JsonElementExpressionTreeGrammarVisitor visitor)
        {
            _parser = parser;
            _visitor = visitor;
        }

        protected override Func<JsonElement, IDictionary<string, object>, IEvaluationDebugLogger, bool> CompileExpression(string expression)
        {
            var reParser = _parser.CreateParser(expression);
            var errors = new RulesEngineGrammerErrorListener();
            // Registered before parseRules so that syntax errors raised during that call are
            // captured.
            reParser.AddErrorListener(errors);

            var parsedExpression = reParser.parseRules();
            var validationErrors = errors.Errors;

            // Any recorded error stops compilation before the visitor sees a partial parse.
            if (validationErrors != null)
            {
                throw new RulesEngineGrammarException(validationErrors, null);
            }

            var visitedExpression = _visitor.Visit(parsedExpression);

            // The method group binds Evaluate to this one tree, so every call of the returned
            // delegate re-evaluates the same parsed rule against the given element, cache
            // dictionary and logger.
            return visitedExpression.Evaluate;
        }
    }
}
