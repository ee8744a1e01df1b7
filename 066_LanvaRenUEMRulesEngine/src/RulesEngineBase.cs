/*
 * Compiles rule expression strings into predicate delegates and runs those predicates against a
 * context node, in parallel for batches. Compile hands each expression to the subclass's
 * CompileExpression and sorts rules into compiled and failed sets, and the CompiledRule objects it
 * returns are what the Evaluate overloads consume. Evaluation gives each rule its own debug
 * logger, keeps only the rules whose predicate returned true, and builds the diagnostic text only
 * when the caller asks for it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;
using LanvaRen.UEM.RulesEngine.Enums;

namespace LanvaRen.UEM.RulesEngine
{
    public abstract class RulesEngineBase<TNode> : IRulesEngine<Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>, TNode, bool>
    {
        public Result<IEnumerable<CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>>> Compile<TKey>(IEnumerable<Rule<TKey>> rules) where TKey : IRuleIdentifier
        {
            // One core is left free; on a single-core machine this gives 0, which the overload
            // below raises to 1.
            return this.Compile(rules, Environment.ProcessorCount - 1);
        }

        public Result<IEnumerable<CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>>> Compile<TKey>(IEnumerable<Rule<TKey>> rules, int maxDegreeOfParallelism) where TKey : IRuleIdentifier
        {
            // ConcurrentBag because Parallel.ForEach adds from several threads at once; it keeps
            // no input order, so rules come back in arbitrary order.
            var compiledRules = new ConcurrentBag<CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>>();
            var failedRules = new ConcurrentBag<CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>>();
            var errorMessage = new ConcurrentBag<string>();

            var options = new ParallelOptions
            {
                MaxDegreeOfParallelism = Math.Max(maxDegreeOfParallelism, 1)
            };

            Parallel.ForEach(rules, options, rule =>
            {
                // The key is set before compiling so that a failed rule can still be reported by
                // key, even though its Predicate is never assigned.
                var op = new CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>()
                {
                    Key = rule.Key,
                };
                try
                {
                    op.Predicate = this.CompileExpression(rule.Expression);
                    compiledRules.Add(op);
                }
                catch (Exception e)
                {
                    failedRules.Add(op);
                    errorMessage.Add(e.Message);
                }
            });

            // Empty input leaves both bags empty and yields success with no rules.
            if (!failedRules.Any())
            {
                return new Result<IEnumerable<CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>>>(compiledRules.AsEnumerable<CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>>(), true, String.Empty);
            }

            // Partial failure still returns the rules that did compile; one message per failed
            // rule is joined by newlines, not necessarily in the same order as the failed list.
            return new Result<IEnumerable<CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>>>(
                compiledRules.AsEnumerable<CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>>(),
                failedRules.AsEnumerable<CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>>(),
                false,
                String.Join(Environment.NewLine, errorMessage));
        }

        public Result<CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>> Compile<TKey>(Rule<TKey> rule) where TKey : IRuleIdentifier
        {
            string errorMessage = String.Empty;
            var op = new CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>()
            {
                Key = rule.Key,
            };
            // Unlike the batch overload, a failure returns the op, with its key and no predicate,
            // as the failure payload.
            try
            {
                op.Predicate = this.CompileExpression(rule.Expression);
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }


            if (!String.IsNullOrEmpty(errorMessage))
            {
                return Result.Fail<CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>>(null, op, String.Join(Environment.NewLine, errorMessage));
            }

            return Result.Ok<CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>>(op);
        }

        public Result<IDictionary<TKey, bool>> Evaluate<TKey>(TNode context, IEnumerable<CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>> rules, EvaluationPolicy policy = EvaluationPolicy.IgnoreMissingContext) where TKey : IRuleIdentifier
        {
            return this.Evaluate(context, rules, Environment.ProcessorCount - 1, policy);
        }

        public Result<IDictionary<TKey, bool>> Evaluate<TKey>(TNode context, IEnumerable<CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>>> rules, int maxDegreeOfParallelism, EvaluationPolicy policy = EvaluationPolicy.IgnoreMissingContext) where TKey : IRuleIdentifier
        {
            // Only true results are added, so a missing key means false or a swallowed exception;
            // if two rules share a key, TryAdd keeps the first true result to finish.
            var results = new ConcurrentDictionary<TKey, bool>();
            // Holds each logger's GetDiagnosticLog method rather than a string, so no diagnostic
            // text is built unless the caller asks for it.
            var failures = new ConcurrentBag<Func<string>>();

            var options = new ParallelOptions
            {
                MaxDegreeOfParallelism = Math.Max(maxDegreeOfParallelism, 1)
            };

            Parallel.ForEach(rules, options, (rule) =>
            {
                // Each rule gets its own logger tagged with its key, so rules running in parallel
                // never write into a shared log.
                var evaluationLogger = new EvaluationDebugLogger<TKey>(rule.Key);
                // Missing-data errors (null argument, null reference, missing key) are swallowed,
                // leaving the rule out of both results and logs; any other exception ends the loop
                // and surfaces from Parallel.ForEach as an AggregateException.
                try
                {
                    bool result = rule.Predicate(context, null, evaluationLogger);
                    if (result)
                    {
                        results.TryAdd(rule.Key, result);
                    }
                    else
                    {
                        failures.Add(evaluationLogger.GetDiagnosticLog);
                    }
                }
                catch (Exception e) when (e is ArgumentNullException || e is NullReferenceException || e is KeyNotFoundException)
                {

                }
            });

            // Runs only when invoked: it concatenates every false rule's log with no separator and
            // returns null when there were none or all were empty.
            var debugLogFuncs = new Func<string>(() =>
            {
                if (failures.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (var f in failures)
                    {
                        sb.Append(f());
                    }

                    if (sb.Length > 0)
                    {
                        return sb.ToString();
                    }
                }
                return null;
            });

            return Result.Ok<IDictionary<TKey, bool>>(results, debugLogFuncs);
        }

        public Result<bool> Evaluate<TKey>(TNode context, CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>> rule, EvaluationPolicy policy = EvaluationPolicy.IgnoreMissingContext) where TKey : IRuleIdentifier
        {
            return this.Evaluate(context, null, rule, policy);
        }

        public Result<bool>
        Evaluate<TKey>(TNode context, IDictionary<string, object> cache, CompiledRule<TKey, Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>> rule, EvaluationPolicy policy = EvaluationPolicy.IgnoreMissingContext) where TKey : IRuleIdentifier
        {
            // Stays false if the predicate throws one of the swallowed exception types, so a
            // missing-data error looks the same as a rule that evaluated false.
            bool result = false;

            var evaluationLogger = new EvaluationDebugLogger<TKey>(rule.Key);

            try
            {
                result = rule.Predicate(context, cache, evaluationLogger);
            }
            catch (Exception e) when (e is ArgumentNullException || e is NullReferenceException || e is KeyNotFoundException)
            {

            }

            // Always reports success; the log method is passed unevaluated, so formatting costs
            // only if the caller reads it.
            return Result.Ok<bool>(result, evaluationLogger.GetDiagnosticLog);
        }

        /// <summary>
        /// Implementations turn an expression string into a predicate and signal bad input by
        /// throwing; the Compile overloads catch that and record the message.
        /// </summary>
        protected abstract Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool> CompileExpression(string expression);
    }
}
