/*
 * Compiles rule text for JToken input into a delegate generated from a LINQ expression. The V2
 * parse is checked for syntax errors, visited into an expression body, rewritten by the injected
 * IExpressionTransformer, wrapped in a three-parameter lambda and compiled with
 * FastExpressionCompiler. Evaluation therefore runs compiled code instead of walking a tree. This
 * engine does not offer attribute extraction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;
using LanvaRen.UEM.RulesEngine.Expressions;
using LanvaRen.UEM.RulesEngine.Grammar;
using LanvaRen.UEM.RulesEngine.Grammar.V2;
using LanvaRen.UEM.RulesEngine.Transformer;
using FastExpressionCompiler;
using Newtonsoft.Json.Linq;
using System.Linq.Expressions;

namespace LanvaRen.UEM.RulesEngine
{
    // ReSharper disable once UnusedMember.Global
    internal sealed class JTokenRulesEngine : RulesEngineBase<JToken>, IJTokenRuleEngine
    {
        private readonly IExpressionTransformer _transformer;
        private readonly IRulesParserFactory<RulesEngineGrammarV2Parser> _parser;
        private readonly JTokenExpressionGrammarVisitor _visitor;

        public JTokenRulesEngine(IRulesParserFactory<RulesEngineGrammarV2Parser> parser, JTokenExpressionGrammarVisitor visitor, IExpressionTransformer transformer)
        {
            _transformer = transformer;
            _parser = parser;
            _visitor = visitor;
        }

        public CompileExpressionWithAttributesResult CompileExpressionWithAttributes(string expression)
        {
            // Always throws; callers that need attribute data must use an expression tree engine.
            throw new NotSupportedException(
                "CompileExpressionWithAttributes is not supported for the LINQ-based JTokenRulesEngine. " +
                "Use the ExpressionTree/JSON rules engine mode to compile expressions with attribute extraction.");
        }

        /// <summary>
        /// Builds a LINQ expression from the parse, transforms it, and compiles it with
        /// FastExpressionCompiler. A syntax error throws RulesEngineGrammarException, as in the
        /// tree engines.
        /// </summary>
        protected override Func<JToken, IDictionary<string, object>, IEvaluationDebugLogger, bool> CompileExpression(string expression)
        {
            var reParser = _parser.CreateParser(expression);
            var errors = new RulesEngineGrammerErrorListener();
            reParser.AddErrorListener(errors);
            var parsedExpression = reParser.parseRules();
            if (errors.Errors != null)
            {
                throw new RulesEngineGrammarException(errors.Errors, null);
            }

            var lambdaBody = _visitor.Visit(parsedExpression);

            var transformed = _transformer.Transform(lambdaBody);

            // The transformed body refers to the transformer's context parameter by identity.
            // Putting a newly created parameter in its place would leave the body's references
            // unbound, and compilation would fail.
            var contextParam = _transformer.ContextParameter;
            // These two parameters are created after the body exists, so the body cannot use them.
            // They only give the delegate the same signature as the tree engines, and the cache
            // and logger passed at call time are ignored.
            var cachedCtxParam = Expression.Parameter(typeof(IDictionary<string, object>), "cachedCtx");
            var loggerParam = Expression.Parameter(typeof(IEvaluationDebugLogger), "Instance");

            var compiled = Expression.Lambda<Func<JToken, IDictionary<string, object>, IEvaluationDebugLogger, bool>>(
                transformed,
                contextParam,
                cachedCtxParam,
                loggerParam).CompileFast();

            return compiled;
        }
    }
}
