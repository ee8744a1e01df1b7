/*
 * Works like the JsonElement engine, but for mutable JsonNode input. The rule text is parsed with
 * the V2 grammar, syntax errors become RulesEngineGrammarException, and the visited tree's
 * Evaluate method becomes the predicate.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;
using LanvaRen.UEM.RulesEngine.Grammar;
using LanvaRen.UEM.RulesEngine.Grammar.V2;
using LanvaRen.UEM.RulesEngine.Transformer;
using FastExpressionCompiler;
using System.Linq.Expressions;

namespace LanvaRen.UEM.RulesEngine
{
    // ReSharper disable once UnusedMember.Global
    internal sealed class JsonNodeExpressionTreeRulesEngine : RulesEngineBase<JsonNode>, IJsonNodeRuleEngine
    {
        private readonly IRulesParserFactory<RulesEngineGrammarV2Parser> _parser;
        private readonly JsonNodeExpressionTreeGrammarVisitor _visitor;

        public JsonNodeExpressionTreeRulesEngine(IRulesParserFactory<RulesEngineGrammarV2Parser> parser, JsonNodeExpressionTreeGrammarVisitor visitor)
        {
            _parser = parser;
            _visitor = visitor;
        }

        protected override Func<JsonNode, IDictionary<string, object>, IEvaluationDebugLogger, bool> CompileExpression(string expression)
        {
            var reParser = _parser.CreateParser(expression);
            var errors = new RulesEngineGrammerErrorListener();
            reParser.AddErrorListener(errors);

            var parsedExpression = reParser.parseRules();
            var validationErrors = errors.Errors;

            // A non-null error list aborts compilation, so the visitor is reached only when the
            // listener recorded nothing.
            if (validationErrors != null)
            {
                throw new RulesEngineGrammarException(validationErrors, null);
            }

            var visitedExpression = _visitor.Visit(parsedExpression);

            // Returned as a method group bound to the visited tree; it walks that tree on each
            // call and keeps it alive as long as the delegate lives.
            return visitedExpression.Evaluate;
        }
    }
}
