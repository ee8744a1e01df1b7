/*
 * Wraps a struct key as a rule identifier whose equality and hash use the key's string form, so
 * two identifiers match when their keys print the same.
 */
using System;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;

namespace LanvaRen.UEM.WorkflowEngine.Services
{
    public sealed class RuleIdentifier<TKey> : IRuleIdentifier, IEquatable<RuleIdentifier<TKey>> where TKey : struct
    {
        private readonly TKey key;

        public RuleIdentifier(TKey key)
        {
            this.key = key;
        }

        string IRuleIdentifier.ToString() => key.ToString();

        public override string ToString() => key.ToString();

        public override bool Equals(object obj)
        {
            // A bare TKey value also counts as equal, so an identifier built from 1 equals a boxed
            // 1.
            if (obj is TKey)
            {
                return key.Equals(obj);
            }

            if (!(obj is RuleIdentifier<TKey>))
            {
                return false;
            }

            return key.ToString() == (obj as RuleIdentifier<TKey>).ToString();
        }

        public bool Equals(RuleIdentifier<TKey> other)
        {
            return key.ToString() == other.key.ToString();
        }

        public override int GetHashCode()
        {
            // Hashes the same string that the Equals overloads compare.
            return key.ToString().GetHashCode();
        }
    }
}
