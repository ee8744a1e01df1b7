/*
 * Holds the outputs of rule compilation. CompiledRule pairs a key with a compiled predicate of any
 * type. CompileExpressionWithAttributesResult carries an evaluation delegate together with the
 * attribute values and collection predicate groups collected from the same parsed expression; all
 * three are set once in the constructor and are read-only afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Antlr4.Runtime;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;
using LanvaRen.UEM.RulesEngine.Grammar;
using LanvaRen.UEM.RulesEngine.Grammar.V2;
using LanvaRen.UEM.RulesEngine.QueryBuilder;
using LanvaRen.UEM.RulesEngine.Transformer;
using LanvaRen.UEM.RulesEngine.Visitor;
using LanvaRen.UEM.SchemaRegistry;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.RulesEngine
{
    public class CompiledRule<TKey, TRule>
    {
        public TKey    Key       { get; set; }
        public TRule Predicate { get; set; }
    }
    /// <summary>
    /// Built by JTokenExpressionTreeRulesEngine.CompileExpressionWithAttributes. The predicate
    /// takes the JSON input, a dictionary passed through to evaluation as an access cache, and a
    /// debug logger, and returns whether the rule matched.
    /// </summary>
    public sealed class CompileExpressionWithAttributesResult
    {
        public CompileExpressionWithAttributesResult(
            Func<JToken, IDictionary<string, object>, IEvaluationDebugLogger, bool> predicate,
            IReadOnlyDictionary<string, IReadOnlyList<object>> attributeValues,
            IReadOnlyDictionary<string, IReadOnlyList<IReadOnlyDictionary<string, IReadOnlyList<object>>>> collectionPredicateGroups)
        {
            Predicate = predicate;
            AttributeValues = attributeValues;
            CollectionPredicateGroups = collectionPredicateGroups;
        }

        public Func<JToken, IDictionary<string, object>, IEvaluationDebugLogger, bool> Predicate { get; }
        public IReadOnlyDictionary<string, IReadOnlyList<object>> AttributeValues { get; }
        public IReadOnlyDictionary<string, IReadOnlyList<IReadOnlyDictionary<string, IReadOnlyList<object>>>> CollectionPredicateGroups { get; }
    }
}
