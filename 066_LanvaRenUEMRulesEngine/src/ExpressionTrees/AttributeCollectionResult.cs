/*
 * Holds two string-keyed lookups set once at construction: attribute names mapped to their value
 * lists, and collection attribute names mapped to groups, where each group is itself an
 * attribute-to-values map.
 */
using System.Collections.Generic;

namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    public sealed class AttributeCollectionResult
    {
        public AttributeCollectionResult(
            IReadOnlyDictionary<string, IReadOnlyList<object>> attributeValues,
            IReadOnlyDictionary<string, IReadOnlyList<IReadOnlyDictionary<string, IReadOnlyList<object>>>> collectionPredicateGroups)
        {
            AttributeValues = attributeValues;
            CollectionPredicateGroups = collectionPredicateGroups;
        }

        public IReadOnlyDictionary<string, IReadOnlyList<object>> AttributeValues { get; }

        public IReadOnlyDictionary<string, IReadOnlyList<IReadOnlyDictionary<string, IReadOnlyList<object>>>> CollectionPredicateGroups { get; }
    }
}
