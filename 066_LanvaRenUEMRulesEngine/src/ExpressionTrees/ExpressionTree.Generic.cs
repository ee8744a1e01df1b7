/*
 * Evaluates a boolean rule tree against a context value and collects the attribute names and
 * right-hand values that the rules refer to. Each node's Type picks how it is handled. Leaf nodes
 * read an attribute through Accessor, turn it into the literal's type through Deserializer and
 * compare it with one literal field. Composite nodes combine child results with Not, And or Or,
 * and Any/All nodes walk a chain of attributes and arrays before evaluating RightExpr on each
 * element they reach. Values read during one evaluation are stored in a caller-supplied cache
 * keyed by their path from the root. CollectAttributes walks the same tree without a context,
 * gathering leaf literals into a flat map and into per-collection predicate groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LanvaRen.UEM.Primitives;

namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    /// <summary> Represents a tree </summary>
    /// <typeparam name="T"> Context </typeparam>
    /// <typeparam name="TArray"> Array of contexts </typeparam>
    public class ExpressionTree<T, TArray> where TArray : IEnumerable<T>
    {
        /// <summary>
        /// Selects which Evaluate and Collect branch handles this node, and so which of the other
        /// fields it reads.
        /// </summary>
        public OperationType Type;
        /// <summary>
        /// Operator applied by this node; each handler accepts only some operations and throws
        /// NotImplementedException for the others.
        /// </summary>
        public Operation Op;
        /// <summary>
        /// Operand of Not, and the left operand of And/Or.
        /// </summary>
        public ExpressionTree<T, TArray> LeftExpr;
        /// <summary>
        /// Right operand of And/Or, and the per-element predicate of Any/All.
        /// </summary>
        public ExpressionTree<T, TArray> RightExpr;
        /// <summary>
        /// Attribute path read by leaf nodes; for Any/All it is split into a chain of attribute
        /// names.
        /// </summary>
        public string LeftIdentifier;
        /// <summary>
        /// Literal for In, NotIn, Intersects, NotIntersects, Contains and NotContains; its runtime
        /// type decides how the attribute is deserialized and compared.
        /// </summary>
        public object RightArrayLiteral;
        /// <summary>
        /// Literal for Equals and NotEquals; it must be non-null for those operations because its
        /// runtime type is read before comparing.
        /// </summary>
        public object RightEquatableLiteral;
        /// <summary>
        /// Literal for the four ordering comparisons; only double, UemVersion and DateTimeOffset
        /// values are supported by the comparison helpers.
        /// </summary>
        public object RightComparableLiteral;
        /// <summary>
        /// In this class this field is read only when collecting right-hand values, and only when
        /// RightEquatableLiteral is null.
        /// </summary>
        public string RightStringLiteral;
        /// <summary>
        /// Pattern for Like and NotLike; when collecting, its pattern text is reported as the
        /// value.
        /// </summary>
        public Regex RightLikeLiteral;
        /// <summary>
        /// Reads attributes from a context and answers whether a value is null or an array; all
        /// attribute access goes through it.
        /// </summary>
        public IAccessor<T, TArray> Accessor;
        /// <summary>
        /// Converts an accessed context value into the CLR type the literal requires.
        /// </summary>
        public IDeserializer<T> Deserializer;

        /// <summary>
        /// Only the accessor and deserializer are set here; the node's kind, operation, children
        /// and literals are assigned through the public fields afterwards.
        /// </summary>
        public ExpressionTree(IAccessor<T, TArray> accessor, IDeserializer<T> deserializer)
        {
            Accessor = accessor;
            Deserializer = deserializer;
        }

        /// <summary>
        /// accessCache may be null, which turns off caching; logger is called without a null check,
        /// so it must be supplied.
        /// </summary>
        public bool Evaluate(T ctx, IDictionary<string, object> accessCache, IEvaluationDebugLogger logger)
        {
            // An empty parent makes top-level cache keys equal to the plain attribute identifiers.
            return Evaluate(ctx, accessCache, String.Empty, logger);
        }

        /// <summary>
        /// Collects attribute names and candidate RHS values for indexing / session bundling
        /// (does not post-evaluate rules). For array-typed LHS attributes across one or more
        /// compound queries, flat <see cref="AttributeCollectionResult.AttributeValues"/> and
        /// per-branch <see cref="AttributeCollectionResult.CollectionPredicateGroups"/> are kept distinct.
        /// </summary>
        public AttributeCollectionResult CollectAttributes()
        {
            // Ordinal comparers make attribute keys case-sensitive, so paths differing only in
            // case stay separate.
            var flatMap = new Dictionary<string, List<object>>(StringComparer.Ordinal);
            // Maps each collection path to one group per Any/All node that uses that path, each
            // group mapping inner attributes to their values.
            var predicateGroups = new Dictionary<string, List<Dictionary<string, List<object>>>>(StringComparer.Ordinal);
            // The mutable maps are filled in a single recursive walk and then copied into
            // read-only views below.
            CollectAttributeValuesCore(flatMap, predicateGroups);

            // The lists are wrapped with AsReadOnly, not copied, so the result views the same
            // lists the walk filled.
            IReadOnlyDictionary<string, IReadOnlyList<object>> flatRo = flatMap.ToDictionary(
                kv => kv.Key,
                kv => (IReadOnlyList<object>)kv.Value.AsReadOnly(),
                StringComparer.Ordinal);

            // Each group dictionary is rebuilt with read-only list views, preserving the order in
            // which groups were appended.
            IReadOnlyDictionary<string, IReadOnlyList<IReadOnlyDictionary<string, IReadOnlyList<object>>>> pgRo = predicateGroups.ToDictionary(
                kv => kv.Key,
                kv => (IReadOnlyList<IReadOnlyDictionary<string, IReadOnlyList<object>>>)kv.Value
                    .Select(g => (IReadOnlyDictionary<string, IReadOnlyList<object>>)g.ToDictionary(
                        e => e.Key,
                        e => (IReadOnlyList<object>)e.Value.AsReadOnly(),
                        StringComparer.Ordinal))
                    .ToList()
                    .AsReadOnly(),
                StringComparer.Ordinal);

            return new AttributeCollectionResult(flatRo, pgRo);
        }

        /// <inheritdoc cref="CollectAttributes" />
        public IReadOnlyDictionary<string, IReadOnlyList<object>> CollectAttributeValues()
        {
            return CollectAttributes().AttributeValues;
        }

        /// <summary>
        /// parent is the path prefix built up while walking collections; leaf nodes join it with
        /// their identifier to form cache keys, so elements of different arrays get distinct
        /// entries.
        /// </summary>
        private bool Evaluate(T ctx, IDictionary<string, object> accessCache, string parent, IEvaluationDebugLogger logger)
        {
            bool result;
            switch (Type)
            {
                case OperationType.BinaryIdentLiteral:
                    result = EvaluateBinaryIdentLiteral(ctx, accessCache, parent);
                    // Only leaf nodes are logged; the logged literal is the first non-null of the
                    // equatable, comparable, array and regex literals, in that order.
                    logger.Append(Op, result, new[] { LeftIdentifier, RightEquatableLiteral ?? RightComparableLiteral ?? RightArrayLiteral ?? RightLikeLiteral });
                    return result;
                case OperationType.UnaryExpression:
                    return EvaluateUnaryExpression(ctx, accessCache, parent, logger);
                case OperationType.BinaryExpressionExpression:
                    return EvaluateBinaryExpressionExpression(ctx, accessCache, parent, logger);
                case OperationType.BinaryIdentExpression:
                    return EvaluateBinaryIdentExpression(ctx, accessCache, parent, logger);
                // Null checks read the raw attribute without deserializing, so no literal type is
                // involved and the cache is not used.
                case OperationType.UnaryIndent:
                    result = EvaluateUnaryIndent(ctx);
                    logger.Append(Op, result, new object[] { LeftIdentifier });
                    return result;
                default:
                    // Any Type value other than the five handled kinds throws.
                    throw new NotImplementedException(Type.ToString());
            }
        }

        /// <summary>
        /// NotNull and IsNull read the attribute directly from ctx, ignoring the parent path and
        /// the cache.
        /// </summary>
        private bool EvaluateUnaryIndent(T ctx)
        {
            if (Op == Operation.NotNull)
            {
                return !Accessor.IsNull(Accessor.Access(ctx, LeftIdentifier));
            }
            if (Op == Operation.IsNull)
            {
                return Accessor.IsNull(Accessor.Access(ctx, LeftIdentifier));
            }
            throw new NotImplementedException(Op.ToString());
        }

        private bool EvaluateBinaryIdentExpression(T ctx, IDictionary<string, object> accessCache, string parent, IEvaluationDebugLogger logger)
        {
            if (Op == Operation.Any)
            {
                // The hierarchy is walked from index 0; each segment is read in turn, and arrays
                // met on the way are expanded element by element.
                return AnyMethod(ctx, accessCache, LeftIdentifier.Split(ExpressionTree.AccessorSplitter), RightExpr, 0, parent, logger);
            }
            if (Op == Operation.All)
            {
                return AllMethod(ctx, accessCache, LeftIdentifier.Split(ExpressionTree.AccessorSplitter), RightExpr, 0, parent, logger);
            }
            throw new NotImplementedException(Op.ToString());
        }

        /// <summary>
        /// Recursive walk: a non-array ctx either evaluates the predicate (all segments consumed)
        /// or reads the next segment, while an array ctx fans out to its elements at the same
        /// level. Example: hierarchy [devices, apps] and parent "" reads devices with key
        /// "devices", continues with parent "devices."; if that value is an array its first element
        /// gets parent "devices.0", reading apps with key "devices.0apps".
        /// </summary>
        private bool AnyMethod(T ctx, IDictionary<string, object> accessCache, string[] hierarchy, ExpressionTree<T, TArray> rightExpr, int level, string parent, IEvaluationDebugLogger logger)
        {
            if (!Accessor.IsArray(ctx))
            {
                // Reaching the end of the hierarchy means ctx is the element the predicate applies
                // to, and parent is its path prefix.
                if (level == hierarchy.Length)
                {
                    return rightExpr.Evaluate(ctx, accessCache, parent, logger);
                }
                var attribute = hierarchy[level];
                var nextParent = parent + attribute;
                // Intermediate values are read as T itself, so Deserialize returns the accessed
                // value unchanged and the cache stores it under its path.
                T nextCtx = (T)CachedAccess(ctx, attribute, accessCache, typeof(T), nextParent);

                // A missing intermediate value makes the whole Any false without evaluating the
                // predicate.
                return nextCtx != null && AnyMethod(nextCtx, accessCache, hierarchy, rightExpr, level + 1, nextParent + ".", logger);
            }
            var array = Accessor.AsArray(ctx);
            // An empty array yields false, as does a missing segment.
            if (!array.Any())
            {
                return false;
            }

            int index = 0;
            foreach (var item in array)
            {
                // The element index is appended to the prefix so that leaf cache keys differ
                // between elements.
                var nextParent = parent + index;
                // Stops at the first matching element, so later elements are neither evaluated nor
                // logged.
                if (AnyMethod(item, accessCache, hierarchy, rightExpr, level, nextParent, logger))
                {
                    return true;
                }
                index++;
            }
            return false;
        }

        /// <summary>
        /// Same walk as AnyMethod, but every element reached must satisfy the predicate; a missing
        /// intermediate value also yields false.
        /// </summary>
        private bool AllMethod(T ctx, IDictionary<string, object> accessCache, string[] hierarchy, ExpressionTree<T, TArray> rightExpr, int level, string parent, IEvaluationDebugLogger logger)
        {
            if (!Accessor.IsArray(ctx))
            {
                if (level == hierarchy.Length)
                {
                    return rightExpr.Evaluate(ctx, accessCache, parent, logger);
                }
                var attribute = hierarchy[level];
                var nextParent = parent + attribute;
                T nextCtx = (T)CachedAccess(ctx, attribute, accessCache, typeof(T), nextParent);

                return nextCtx != null && AllMethod(nextCtx, accessCache, hierarchy, rightExpr, level + 1, nextParent + ".", logger);
            }
            var array = Accessor.AsArray(ctx);
            // An empty array returns false here as well, so All over an empty collection is false,
            // not vacuously true.
            if (!array.Any())
            {
                return false;
            }

            int index = 0;
            foreach (var item in array)
            {
                var nextParent = parent + index;
                // Stops at the first failing element; for [a, b, c] where b fails, c is never
                // evaluated.
                if (!AllMethod(item, accessCache, hierarchy, rightExpr, level, nextParent, logger))
                {
                    return false;
                }
                index++;
            }
            return true;
        }

        private bool EvaluateBinaryExpressionExpression(T ctx, IDictionary<string, object> accessCache, string parent, IEvaluationDebugLogger logger)
        {
            if (Op == Operation.And)
            {
                // The right operand is evaluated only when the left is true, so its reads and log
                // entries occur only then.
                return LeftExpr.Evaluate(ctx, accessCache, parent, logger) && RightExpr.Evaluate(ctx, accessCache, parent, logger);
            }
            if (Op == Operation.Or)
            {
                // The right operand is evaluated only when the left is false.
                return LeftExpr.Evaluate(ctx, accessCache, parent, logger) || RightExpr.Evaluate(ctx, accessCache, parent, logger);
            }
            throw new NotImplementedException(Op.ToString());
        }

        /// <summary>
        /// Every branch reads the attribute with the type of its literal, so the literal's runtime
        /// type decides deserialization. The cache key does not include the type, so once a key is
        /// cached, later reads of it return that value whatever type they ask for.
        /// </summary>
        private bool EvaluateBinaryIdentLiteral(T ctx, IDictionary<string, object> accessCache, string parent)
        {
            switch (Op)
            {
                case Operation.Equals:
                    // Both values go to EqualsMethod, which also handles a null attribute.
                    return EqualsMethod(CachedAccess(ctx, LeftIdentifier, accessCache, RightEquatableLiteral.GetType(), parent + LeftIdentifier), RightEquatableLiteral);
                case Operation.NotEquals:
                    return !EqualsMethod(CachedAccess(ctx, LeftIdentifier, accessCache, RightEquatableLiteral.GetType(), parent + LeftIdentifier), RightEquatableLiteral);
                case Operation.LessThan:
                    {
                        // A missing attribute makes every ordering comparison false, including
                        // GreaterThan and GreaterThanOrEquals.
                        var attributeValue = CachedAccess(ctx, LeftIdentifier, accessCache, RightComparableLiteral.GetType(), parent + LeftIdentifier);
                        return attributeValue != null && LessThanMethod(attributeValue, RightComparableLiteral);
                    }
                case Operation.LessThanOrEquals:
                    {
                        var attributeValue = CachedAccess(ctx, LeftIdentifier, accessCache, RightComparableLiteral.GetType(), parent + LeftIdentifier);
                        return attributeValue != null && LessThanEqualMethod(attributeValue, RightComparableLiteral);
                    }
                case Operation.GreaterThan:
                    {
                        var attributeValue = CachedAccess(ctx, LeftIdentifier, accessCache, RightComparableLiteral.GetType(), parent + LeftIdentifier);
                        // Greater-than is computed as not less-than-or-equal, reusing the same
                        // helper.
                        return attributeValue != null && !LessThanEqualMethod(attributeValue, RightComparableLiteral);
                    }
                case Operation.GreaterThanOrEquals:
                    {
                        var attributeValue = CachedAccess(ctx, LeftIdentifier, accessCache, RightComparableLiteral.GetType(), parent + LeftIdentifier);
                        // Greater-or-equal is computed as not less-than.
                        return attributeValue != null && !LessThanMethod(attributeValue, RightComparableLiteral);
                    }
                case Operation.Like:
                    {
                        // The attribute is read as a string; a null value makes both Like and
                        // NotLike false.
                        var attributeValue = (string)CachedAccess(ctx, LeftIdentifier, accessCache, typeof(string), parent + LeftIdentifier);
                        return attributeValue != null && RightLikeLiteral.IsMatch(attributeValue);
                    }
                case Operation.NotLike:
                    {
                        var attributeValue = (string)CachedAccess(ctx, LeftIdentifier, accessCache, typeof(string), parent + LeftIdentifier);
                        return attributeValue != null && !RightLikeLiteral.IsMatch(attributeValue);
                    }
                case Operation.Intersects:
                    {
                        // The attribute is read with the array literal's own type, so both sides
                        // are arrays of the same element type.
                        var attributeValue = CachedAccess(ctx, LeftIdentifier, accessCache, RightArrayLiteral.GetType(), parent + LeftIdentifier);
                        return IntersectsMethod(attributeValue, RightArrayLiteral);
                    }
                case Operation.NotIntersects:
                    {
                        var attributeValue = CachedAccess(ctx, LeftIdentifier, accessCache, RightArrayLiteral.GetType(), parent + LeftIdentifier);
                        // NotIntersects is the negation of IntersectsMethod, so a missing
                        // attribute makes it true.
                        return !IntersectsMethod(attributeValue, RightArrayLiteral);
                    }
                case Operation.In:
                    {
                        // In compares a single value against the array, so the attribute is read
                        // as the array's element type.
                        var attributeValue = CachedAccess(ctx, LeftIdentifier, accessCache, RightArrayLiteral.GetType().GetElementType(), parent + LeftIdentifier);
                        // When the element type is object, CachedAccess returns the raw accessed
                        // value as a T; one the accessor reports as null is turned into a real
                        // null so InMethod treats it as missing.
                        attributeValue = attributeValue is T attr && Accessor.IsNull(attr) ? null : attributeValue;
                        return InMethod(attributeValue, RightArrayLiteral);
                    }
                case Operation.NotIn:
                    {
                        var attributeValue = CachedAccess(ctx, LeftIdentifier, accessCache, RightArrayLiteral.GetType().GetElementType(), parent + LeftIdentifier);
                        attributeValue = attributeValue is T attr && Accessor.IsNull(attr) ? null : attributeValue;
                        // Because NotIn negates InMethod, a missing attribute makes NotIn true
                        // unless the literal is ArrayWithNull.
                        return !InMethod(attributeValue, RightArrayLiteral);
                    }
                case Operation.Contains:
                    {
                        // Contains reads the attribute as an array of the literal's type and asks
                        // whether it holds the literal's values.
                        var attributeValue = CachedAccess(ctx, LeftIdentifier, accessCache, RightArrayLiteral.GetType(), parent + LeftIdentifier);
                        return ContainsMethod(attributeValue, RightArrayLiteral);
                    }
                case Operation.NotContains:
                    {
                        var attributeValue = CachedAccess(ctx, LeftIdentifier, accessCache, RightArrayLiteral.GetType(), parent + LeftIdentifier);
                        // NotContains is the negation of ContainsMethod, so a missing attribute
                        // makes it true.
                        return !ContainsMethod(attributeValue, RightArrayLiteral);
                    }
                default:
                    throw new NotImplementedException(Op.ToString());
            }
        }

        private bool EvaluateUnaryExpression(T ctx, IDictionary<string, object> accessCache, string parent, IEvaluationDebugLogger logger)
        {
            if (Op == Operation.Not)
            {
                // Negates the single operand in LeftExpr; RightExpr is not used here.
                return !LeftExpr.Evaluate(ctx, accessCache, parent, logger);
            }
            throw new NotImplementedException(Op.ToString());
        }

        /// <summary> Cached access will return an existing (cached) attribute value from the provided access cache.
        /// If an entry isn't found in the cache, <see cref="AccessAndDeserialize"/> and an entry will be added to the cache.
        /// If <paramref name="type" /> is an <see cref="object[]"/> it will not be cached and both the new object or a pre-existing object may be returned. </summary>
        /// <param name="ctx"> See <see cref="Accessor.Access"/> </param>
        /// <param name="path"> See <see cref="Accessor.Access"/> </param>
        /// <param name="accessCache"> Context to attribute value cache from a previous evaluation using this context. </param>
        /// <param name="type"> Type of attribute value accessed from the context. </param>
        /// <param name="cacheKey"> Path of attribute accessed from the context. May or may not be the same as path depending on context depth. </param>
        /// <returns> See <see cref="Accessor.Access"/> and <see cref="AccessAndDeserialize"/> </returns>
        private object CachedAccess(T ctx, string path, IDictionary<string, object> accessCache, Type type, string cacheKey)
        {
            //Certain wrapped types are hard to make equal, prevent cache hits
            if (type == typeof(object[]))
            {
                // An object[] request returns the accessed value converted by AsArray, bypassing
                // both the cache and the deserializer.
                return Accessor.AsArray(Accessor.Access(ctx, path));
            }
            if (type == typeof(object))
            {
                // An object request returns the raw accessed value, again without caching or
                // deserializing.
                return Accessor.Access(ctx, path);
            }

            // A cached null counts as a hit, so a value that was missing once is not read again
            // for that key.
            if (accessCache != null && accessCache.TryGetValue(cacheKey, out object val))
            {
                return val;
            }
            // On a miss the value is read and deserialized, and the result, including null, is
            // stored under cacheKey.
            val = AccessAndDeserialize(ctx, path, type);
            if (accessCache != null)
            {
                accessCache[cacheKey] = val;
            }
            return val;
        }

        /// <summary> Creates a new attribute value instance and uses the provided <see cref="IDeserializer{T}"/> to type the attribute value </summary>
        /// <param name="ctx"> See <see cref="Accessor.Access"/> </param>
        /// <param name="path"> See <see cref="Accessor.Access"/> </param>
        /// <param name="type"> See <see cref="Deserialize(T, Type)"/> </param>
        /// <returns> See <see cref="Deserialize(T, Type)"/> </returns>
        private object AccessAndDeserialize(T ctx, string path, Type type)
        {
            // A value the accessor reports as null is returned as null without calling the
            // deserializer.
            var value = Accessor.Access(ctx, path);
            if (!Accessor.IsNull(value))
            {
                return Deserialize(value, type);
            }
            return null;
        }

        /// <summary>
        /// Two nulls are equal; a null on only one side is unequal.
        /// </summary>
        private static bool EqualsMethod(object property, object literal)
        {
            if (property == null)
            {
                return literal == null;
            }
            if (literal == null)
            {
                return false;
            }

            switch (literal)
            {
                case double d:
                    // Doubles match within an absolute tolerance of 0.01; for a literal of 3.0, a
                    // value of 3.004 differs by 0.004 and matches, while 3.02 differs by 0.02 and
                    // does not.
                    return Math.Abs((double)property - d) < 0.01;
                case UemVersion uemv:
                    // Each typed case unboxes property to the literal's type, which throws
                    // InvalidCastException if the two runtime types differ.
                    return (UemVersion)property == uemv;
                case DateTimeOffset dt:
                    return (DateTimeOffset)property == dt;
                case IpV4 ip:
                    return (IpV4)property == ip;
                case bool b:
                    return (bool)property == b;
                case Guid guid:
                    return (Guid)property == guid;
                case string str:
                    return (string)property == str;
            }

            // Literal types not listed fall back to object.Equals.
            return property.Equals(literal);
        }

        /// <summary>
        /// Dispatches on the literal's runtime type and casts property to the same type; other
        /// literal types throw NotImplementedException.
        /// </summary>
        private static bool LessThanMethod(object property, object literal)
        {
            switch (literal)
            {
                case double d:
                    return (double)property < d;
                case UemVersion uemv:
                    return (UemVersion)property < uemv;
                case DateTimeOffset dt:
                    return (DateTimeOffset)property < dt;
                default:
                    throw new NotImplementedException(literal.GetType().ToString());
            }
        }

        /// <summary>
        /// Same dispatch as LessThanMethod, using the inclusive operator.
        /// </summary>
        private static bool LessThanEqualMethod(object property, object literal)
        {
            switch (literal)
            {
                case double d:
                    return (double)property <= d;
                case UemVersion uemv:
                    return (UemVersion)property <= uemv;
                case DateTimeOffset dt:
                    return (DateTimeOffset)property <= dt;
                default:
                    throw new NotImplementedException(literal.GetType().ToString());
            }
        }

        /// <summary>
        /// A missing attribute never contains anything, so Contains is false and NotContains true.
        /// </summary>
        private bool ContainsMethod(object parameter, object literal)
        {
            if (parameter == null)
            {
                return false;
            }
            // The special empty literal is compared by reference and is contained in any present
            // array.
            if (literal == ExpressionTree.ArrayWithNothing)
            {
                return true;
            }
            // The special null literal matches when any element of the attribute array is null
            // according to the accessor.
            if (literal == ExpressionTree.ArrayWithNull)
            {
                foreach (var item in (TArray)parameter)
                {
                    if (Accessor.IsNull(item))
                    {
                        return true;
                    }
                }
                return false;
            }

            // Typed literals are matched by their exact array type, and the attribute is cast to
            // the same array type before ExpressionTypedOperations checks containment.
            if (literal.GetType() == typeof(double?[]))
            {
                return ExpressionTypedOperations.Contains<double?>((double?[])parameter, (double?[])literal);
            }
            if (literal.GetType() == typeof(UemVersion[]))
            {
                return ExpressionTypedOperations.Contains<UemVersion>((UemVersion[])parameter, (UemVersion[])literal);
            }
            if (literal.GetType() == typeof(DateTimeOffset?[]))
            {
                return ExpressionTypedOperations.Contains<DateTimeOffset?>((DateTimeOffset?[])parameter, (DateTimeOffset?[])literal);
            }
            if (literal.GetType() == typeof(bool?[]))
            {
                return ExpressionTypedOperations.Contains<bool?>((bool?[])parameter, (bool?[])literal);
            }
            if (literal.GetType() == typeof(Guid?[]))
            {
                return ExpressionTypedOperations.Contains<Guid?>((Guid?[])parameter, (Guid?[])literal);
            }
            if (literal.GetType() == typeof(IpV4[]))
            {
                return ExpressionTypedOperations.Contains<IpV4>((IpV4[])parameter, (IpV4[])literal);
            }
            if (literal.GetType() == typeof(string[]))
            {
                return ExpressionTypedOperations.Contains<string>((string[])parameter, (string[])literal);
            }
            throw new NotImplementedException(literal.GetType().ToString());
        }

        /// <summary>
        /// A missing attribute intersects nothing.
        /// </summary>
        private bool IntersectsMethod(object parameter, object literal)
        {
            if (parameter == null)
            {
                return false;
            }
            // Unlike Contains, an empty literal has no element to share, so Intersects is false.
            if (literal == ExpressionTree.ArrayWithNothing)
            {
                return false;
            }
            // The special null literal intersects when the attribute array holds at least one null
            // element.
            if (literal == ExpressionTree.ArrayWithNull)
            {
                foreach (var item in (TArray)parameter)
                {
                    if (Accessor.IsNull(item))
                    {
                        return true;
                    }
                }
                return false;
            }

            // Exact-type dispatch as in ContainsMethod, delegating the overlap test to
            // ExpressionTypedOperations.Intersects.
            if (literal.GetType() == typeof(double?[]))
            {
                return ExpressionTypedOperations.Intersects<double?>((double?[])parameter, (double?[])literal);
            }
            if (literal.GetType() == typeof(UemVersion[]))
            {
                return ExpressionTypedOperations.Intersects<UemVersion>((UemVersion[])parameter, (UemVersion[])literal);
            }
            if (literal.GetType() == typeof(DateTimeOffset?[]))
            {
                return ExpressionTypedOperations.Intersects<DateTimeOffset?>((DateTimeOffset?[])parameter, (DateTimeOffset?[])literal);
            }
            if (literal.GetType() == typeof(bool?[]))
            {
                return ExpressionTypedOperations.Intersects<bool?>((bool?[])parameter, (bool?[])literal);
            }
            if (literal.GetType() == typeof(Guid?[]))
            {
                return ExpressionTypedOperations.Intersects<Guid?>((Guid?[])parameter, (Guid?[])literal);
            }
            if (literal.GetType() == typeof(IpV4[]))
            {
                return ExpressionTypedOperations.Intersects<IpV4>((IpV4[])parameter, (IpV4[])literal);
            }
            if (literal.GetType() == typeof(string[]))
            {
                return ExpressionTypedOperations.Intersects<string>((string[])parameter, (string[])literal);
            }
            throw new NotImplementedException(literal.GetType().ToString());
        }

        /// <summary>
        /// Checks whether a single attribute value is a member of the literal array.
        /// </summary>
        private static bool InMethod(object parameter, object literal)
        {
            bool parameterIsNull = parameter == null;
            // Nothing is a member of the empty literal, not even a missing value.
            if (literal == ExpressionTree.ArrayWithNothing)
            {
                return false;
            }
            // The null literal matches exactly when the attribute is missing.
            if (literal == ExpressionTree.ArrayWithNull)
            {
                return parameterIsNull;
            }
            // Past the special literals, a missing value is never a member of an ordinary array.
            if (parameterIsNull)
            {
                return false;
            }

            if (literal.GetType() == typeof(double?[]))
            {
                // Since null has already returned, the value is unboxed to the non-nullable type
                // before being checked against the nullable array.
                return ExpressionTypedOperations.In<double?>((double)parameter, (double?[])literal);
            }
            if (literal.GetType() == typeof(UemVersion[]))
            {
                return ExpressionTypedOperations.In<UemVersion>((UemVersion)parameter, (UemVersion[])literal);
            }
            if (literal.GetType() == typeof(DateTimeOffset?[]))
            {
                return ExpressionTypedOperations.In<DateTimeOffset?>((DateTimeOffset)parameter, (DateTimeOffset?[])literal);
            }
            if (literal.GetType() == typeof(bool?[]))
            {
                return ExpressionTypedOperations.In<bool?>((bool)parameter, (bool?[])literal);
            }
            if (literal.GetType() == typeof(Guid?[]))
            {
                return ExpressionTypedOperations.In<Guid?>((Guid)parameter, (Guid?[])literal);
            }
            if (literal.GetType() == typeof(IpV4[]))
            {
                return ExpressionTypedOperations.In<IpV4>((IpV4)parameter, (IpV4[])literal);
            }
            if (literal.GetType() == typeof(string[]))
            {
                return ExpressionTypedOperations.StringIn((string)parameter, (string[])literal);
            }
            throw new NotImplementedException(literal.GetType().ToString());
        }

        /// <summary>
        /// Recursive walk shared by all node kinds. collectionContext is the dotted path of
        /// enclosing Any/All nodes, and activePredicateGroup, when set, receives leaf values
        /// instead of flatMap.
        /// </summary>
        private void CollectAttributeValuesCore(
            Dictionary<string, List<object>> flatMap,
            Dictionary<string, List<Dictionary<string, List<object>>>> predicateGroups,
            string collectionContext = null,
            Dictionary<string, List<object>> activePredicateGroup = null)
        {
            switch (Type)
            {
                case OperationType.BinaryIdentLiteral:
                    // Leaf keys are the plain LeftIdentifier and are not prefixed with
                    // collectionContext.
                    CollectBinaryIdentLiteralValues(flatMap, activePredicateGroup, LeftIdentifier);
                    break;
                case OperationType.UnaryIndent:
                    CollectUnaryIndentValues(flatMap, activePredicateGroup, LeftIdentifier);
                    break;
                case OperationType.BinaryExpressionExpression:
                    // And and Or are collected identically; both children pass through the same
                    // context and group.
                    LeftExpr?.CollectAttributeValuesCore(flatMap, predicateGroups, collectionContext, activePredicateGroup);
                    RightExpr?.CollectAttributeValuesCore(flatMap, predicateGroups, collectionContext, activePredicateGroup);
                    break;
                case OperationType.UnaryExpression:
                    LeftExpr?.CollectAttributeValuesCore(flatMap, predicateGroups, collectionContext, activePredicateGroup);
                    break;
                case OperationType.BinaryIdentExpression:
                    // A collection node starts its own group, so values under it leave the
                    // enclosing group.
                    CollectBinaryIdentExpressionValues(flatMap, predicateGroups, collectionContext);
                    break;
                default:
                    throw new NotImplementedException(Type.ToString());
            }
        }

        /// <summary>
        /// Records a collection path and gathers the leaves under RightExpr into a fresh group
        /// stored under that path.
        /// </summary>
        private void CollectBinaryIdentExpressionValues(
            Dictionary<string, List<object>> flatMap,
            Dictionary<string, List<Dictionary<string, List<object>>>> predicateGroups,
            string collectionContext)
        {
            // A node without an identifier contributes nothing, including whatever its RightExpr
            // holds.
            if (string.IsNullOrEmpty(LeftIdentifier))
            {
                return;
            }

            // Nested collections join their identifiers with a dot; for an Any on files inside an
            // Any on apps the path is "apps.files".
            string collectionPath = BuildCollectionPath(collectionContext, LeftIdentifier);
            // The collection path always appears in the flat map, with an empty list if nothing
            // else is added under it.
            EnsureCollectionPathKey(flatMap, collectionPath);

            // Leaves directly under RightExpr go into this group, while nested collections start
            // groups of their own under longer paths.
            var innerGroup = new Dictionary<string, List<object>>(StringComparer.Ordinal);
            RightExpr?.CollectAttributeValuesCore(flatMap, predicateGroups, collectionPath, innerGroup);
            // Each Any/All node adds its own group, so two nodes on the same path give two groups
            // instead of one merged group.
            AppendPredicateGroup(predicateGroups, collectionPath, innerGroup);
        }

        /// <summary>
        /// Adds the node's right-hand values under attributeKey in the active group, or in the flat
        /// map outside any collection.
        /// </summary>
        private void CollectBinaryIdentLiteralValues(
            Dictionary<string, List<object>> flatMap,
            Dictionary<string, List<object>> activePredicateGroup,
            string attributeKey)
        {
            if (string.IsNullOrEmpty(attributeKey))
            {
                return;
            }

            // An empty literal array yields an empty list, which still creates the key with no
            // values; only a node with no literal at all is skipped.
            var rhsValues = GetRhsValuesAsList();
            if (rhsValues == null)
            {
                return;
            }
            AppendAttributeValues(activePredicateGroup ?? flatMap, attributeKey, rhsValues);
        }

        private void CollectUnaryIndentValues(
            Dictionary<string, List<object>> flatMap,
            Dictionary<string, List<object>> activePredicateGroup,
            string attributeKey)
        {
            if (string.IsNullOrEmpty(attributeKey))
            {
                return;
            }
            // Null checks have no literal, so a single null is recorded as the value for the
            // attribute.
            AppendAttributeValues(activePredicateGroup ?? flatMap, attributeKey, new List<object> { null });
        }

        private static string BuildCollectionPath(string parentContext, string identifier)
        {
            // Example: a parent context "apps" and identifier "files" give "apps.files"; a null or
            // empty parent gives "files".
            return string.IsNullOrEmpty(parentContext) ? identifier : parentContext + "." + identifier;
        }

        private static void EnsureCollectionPathKey(Dictionary<string, List<object>> flatMap, string collectionPath)
        {
            // Never replaces an existing list, so values added earlier under the same path are
            // kept.
            if (!flatMap.ContainsKey(collectionPath))
            {
                flatMap[collectionPath] = new List<object>();
            }
        }

        /// <summary>
        /// Repeated keys accumulate values in call order; duplicates are kept.
        /// </summary>
        private static void AppendAttributeValues(Dictionary<string, List<object>> map, string key, List<object> values)
        {
            if (!map.TryGetValue(key, out var list))
            {
                list = new List<object>();
                map[key] = list;
            }
            list.AddRange(values);
        }

        private static void AppendPredicateGroup(
            Dictionary<string, List<Dictionary<string, List<object>>>> predicateGroups,
            string collectionPath,
            Dictionary<string, List<object>> group)
        {
            // Empty groups are dropped, so a collection whose predicate has no leaf literals gets
            // no group entry.
            if (group.Count == 0)
            {
                return;
            }
            if (!predicateGroups.TryGetValue(collectionPath, out var list))
            {
                list = new List<Dictionary<string, List<object>>>();
                predicateGroups[collectionPath] = list;
            }
            list.Add(group);
        }

        /// <summary>Returns candidate RHS “fact” values as a list, or null when empty/unsupported.</summary>
        private List<object> GetRhsValuesAsList()
        {
            // The array literal takes precedence over every scalar literal field.
            if (RightArrayLiteral != null)
            {
                return RightArrayLiteralToValues(RightArrayLiteral);
            }
            if (RightEquatableLiteral != null || RightStringLiteral != null)
            {
                // The equatable literal wins when both it and the string literal are set.
                object value = RightEquatableLiteral ?? RightStringLiteral;
                return new List<object> { value };
            }
            if (RightComparableLiteral != null)
            {
                return new List<object> { RightComparableLiteral };
            }
            if (RightLikeLiteral != null)
            {
                // Regex.ToString returns the pattern text, so the pattern is what gets recorded.
                return new List<object> { RightLikeLiteral.ToString() };
            }
            return null;
        }

        private static List<object> RightArrayLiteralToValues(object rightArrayLiteral)
        {
            // The empty literal is recognised by reference and yields no values.
            if (rightArrayLiteral == ExpressionTree.ArrayWithNothing)
            {
                return new List<object>();
            }
            // The null literal yields one null value.
            if (rightArrayLiteral == ExpressionTree.ArrayWithNull)
            {
                return new List<object> { null };
            }
            // Anything else must be enumerable, and its elements are copied one by one, including
            // nulls.
            if (!(rightArrayLiteral is System.Collections.IEnumerable enumerable))
            {
                throw new NotImplementedException($"Unexpected RightArrayLiteral type: {rightArrayLiteral.GetType()}");
            }
            var list = new List<object>();
            foreach (var item in enumerable)
            {
                list.Add(item);
            }
            return list;
        }

        /// <summary> Deserializes the provided context into the specified type using the provided <see cref="IDeserializer{T}"/>. </summary>
        /// <returns> An instance of the provided type </returns>
        private object Deserialize(T ctx, Type type)
        {
            // Requesting T itself returns the accessed value unchanged; the collection walkers
            // rely on this to move down a hierarchy.
            if (typeof(T) == type)
            {
                return ctx;
            }

            if (type == typeof(string))
            {
                return Deserializer.ToString(ctx);
            }
            if (type == typeof(string[]))
            {
                return Deserializer.ToStringArray(ctx);
            }

            // Nullable and non-nullable requests of a type share one deserializer method.
            if (type == typeof(double) || type == typeof(double?))
            {
                return Deserializer.ToDouble(ctx);
            }
            if (type == typeof(double?[]))
            {
                return Deserializer.ToDoubleArray(ctx);
            }

            if (type == typeof(DateTimeOffset) || type == typeof(DateTimeOffset?))
            {
                return Deserializer.ToDateTimeOffset(ctx);
            }
            if (type == typeof(DateTimeOffset?[]))
            {
                return Deserializer.ToDateTimeOffsetArray(ctx);
            }

            if (type == typeof(Guid) || type == typeof(Guid?))
            {
                return Deserializer.ToGuid(ctx);
            }
            if (type == typeof(Guid?[]))
            {
                return Deserializer.ToGuidArray(ctx);
            }

            // UemVersion and IpV4 are matched only as the exact type or its array, without
            // nullable variants.
            if (type == typeof(UemVersion))
            {
                return Deserializer.ToUemVersion(ctx);
            }
            if (type == typeof(UemVersion[]))
            {
                return Deserializer.ToUemVersionArray(ctx);
            }

            if (type == typeof(IpV4))
            {
                return Deserializer.ToIpV4(ctx);
            }
            if (type == typeof(IpV4[]))
            {
                return Deserializer.ToIpV4Array(ctx);
            }

            if (type == typeof(bool) || type == typeof(bool?))
            {
                return Deserializer.ToBool(ctx);
            }
            if (type == typeof(bool?[]))
            {
                return Deserializer.ToBoolArray(ctx);
            }

            // Any other requested type throws, which is how a literal of an unsupported type fails
            // during evaluation.
            throw new NotImplementedException(type + " is not supported");
        }
    }
}
