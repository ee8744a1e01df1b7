/*
 * Declares an engine that is generic over the compiled rule form, the context node and the result.
 * Callers first compile keyed rules, one at a time or in batches with an optional parallelism
 * limit, into compiled rules wrapped in Result. They then evaluate those against a context.
 * Missing context is ignored by default.
 */
using System.Collections.Generic;
using LanvaRen.UEM.RulesEngine.Enums;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;

namespace LanvaRen.UEM.RulesEngine
{
    public interface IRulesEngine<TRule, TNode, TResult>
    {
        Result<IEnumerable<CompiledRule<TKey, TRule>>> Compile<TKey>(IEnumerable<Rule<TKey>> rules) where TKey : IRuleIdentifier;
        Result<IEnumerable<CompiledRule<TKey, TRule>>> Compile<TKey>(IEnumerable<Rule<TKey>> rules, int maxDegreeOfParallelism) where TKey : IRuleIdentifier;
        Result<CompiledRule<TKey, TRule>> Compile<TKey>(Rule<TKey> rule) where TKey : IRuleIdentifier;

        /// <summary>
        /// Batch evaluation returns its results in a dictionary keyed by each rule's identifier.
        /// </summary>
        Result<IDictionary<TKey, TResult>> Evaluate<TKey>(TNode context,
            IEnumerable<CompiledRule<TKey, TRule>> rules, EvaluationPolicy policy = EvaluationPolicy.IgnoreMissingContext) where TKey : IRuleIdentifier;

        Result<IDictionary<TKey, TResult>> Evaluate<TKey>(TNode context, IEnumerable<CompiledRule<TKey, TRule>> rules, int maxDegreeOfParallelism, EvaluationPolicy policy = EvaluationPolicy.IgnoreMissingContext) where TKey : IRuleIdentifier;
        Result<TResult> Evaluate<TKey>(TNode context, CompiledRule<TKey, TRule> rule, EvaluationPolicy policy = EvaluationPolicy.IgnoreMissingContext) where TKey : IRuleIdentifier;
        /// <summary>
        /// This overload also passes a string-keyed cache dictionary along with the context and the
        /// rule.
        /// </summary>
        Result<TResult> Evaluate<TKey>(TNode context, IDictionary<string, object> cache, CompiledRule<TKey, TRule> rule, EvaluationPolicy policy = EvaluationPolicy.IgnoreMissingContext) where TKey : IRuleIdentifier;
    }
}
