/*
 * Builds LINQ expression-tree nodes for rule conditions, turning each comparison, membership,
 * pattern or nested-collection test into either a plain binary node or a call to a method on a
 * single extensions object. The constructor wraps that object in a typed constant, and every
 * builder call targets it, looking up the method by reflection from a name supplied by the derived
 * class. Before building a node, the builders usually swap the left operand for a new
 * ParameterExpression named by the old expression's text, so its type matches what the called
 * method expects. ChangeType and ParseExpression produce conversion calls, and WhereExpression
 * wraps a predicate for any/all tests over a dotted path.
 */
using LanvaRen.UEM.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace LanvaRen.UEM.RulesEngine.Expressions
{
    /// <summary>
    /// TNode is the value type the target methods receive, and TArray is the collection form passed
    /// to the contains, intersects and like helpers; derived classes fix both and supply the
    /// reflected names and the extension type.
    /// </summary>
    internal abstract class ExpressionBuilder<TNode, TArray>
           where TArray : IEnumerable<TNode>
    {
        /// <summary>
        /// The any/all call's first argument is a parameter with this name, built fresh in each
        /// WhereExpression call, so matching it later has to go by name and not by object identity.
        /// </summary>
        internal const string WhereLambdaParamName = "<special_name>";

        /// <summary>
        /// Each of these is the name of a public method on the ExpressionExtension type. GetMethod
        /// returns null for a missing name and throws AmbiguousMatchException when a name lookup
        /// without a signature hits several overloads.
        /// </summary>
        protected abstract string NullableEquality { get; }
        protected abstract string TypeEquality { get; }
        protected abstract string IntersectsMethod { get; }
        protected abstract string LikeMethod { get; }
        protected abstract string InMethod { get; }
        protected abstract string ContainsMethod { get; }
        protected abstract string NullableIn { get; }
        protected abstract string NullableContains { get; }
        protected abstract string NullableIntersects { get; }
        protected abstract string ParseGuid { get; }
        protected abstract string ArrayContains { get; }
        protected abstract string ArrayAnyLike { get; }
        protected abstract string ParseVersion { get; }
        protected abstract string ParseUemVersion { get; }
        protected abstract string ParseLong { get; }
        protected abstract string WhereAny { get; }
        protected abstract string WhereAll { get; }

        /// <summary>
        /// Declared type of the extensions constant; the names above are resolved against this
        /// type.
        /// </summary>
        protected abstract Type ExpressionExtension { get; }

        /// <summary>
        /// Shared instance target for every Expression.Call this builder emits.
        /// </summary>
        private readonly ConstantExpression extensionsInstanceExpression;

        protected ExpressionBuilder(ExpressionExtension<TNode, TArray> extensions)
        {
            // This calls the abstract ExpressionExtension property from the base constructor, so
            // the derived override must not rely on fields the derived constructor sets.
            // Expression.Constant throws if the extensions object is not assignable to that type.
            extensionsInstanceExpression = Expression.Constant(extensions, ExpressionExtension);
        }

        /// <summary>
        /// Emits a plain binary node, first fixing a type mismatch between a parameter and a
        /// constant, because Expression.MakeBinary throws when no operator is defined for the two
        /// operand types.
        /// </summary>
        internal Expression BinaryExpression(ExpressionType expressionType, Expression left, Expression right)
        {
            if (right.NodeType == ExpressionType.Constant && left.NodeType == ExpressionType.Parameter && left.Type != right.Type)
            {
                if (right.Type.IsValueType)
                {
                    // For example, with an int constant 5 the left side becomes an int? parameter
                    // and 5 is converted to int?, so MakeBinary uses the lifted int? operator.
                    var nullableType = typeof(Nullable<>).MakeGenericType(right.Type);
                    left = Expression.Parameter(nullableType, left.ToString());
                    right = Expression.Convert(right, nullableType);
                }
                else
                {
                    // A reference-typed constant such as a string only retypes the left parameter;
                    // the constant is left as it is.
                    left = Expression.Parameter(right.Type, left.ToString());
                }
            }

            return Expression.MakeBinary(expressionType, left, right);
        }

        /// <summary>
        /// Routes Guid and DateTimeOffset to NullableEquality and Version and UemVersion to
        /// TypeEquality, passing the operator kind as a constant so the extension method can decide
        /// which comparison to apply. Any other constant type falls through to BinaryExpression.
        /// </summary>
        internal Expression EqualityExpression(ExpressionType expressionType, Expression left, Expression right)
        {
            if (right.Type == typeof(Guid) || right.Type == typeof(DateTimeOffset))
            {
                Expression expressionTypeExpression = Expression.Constant(expressionType, typeof(ExpressionType));

                if (right.NodeType == ExpressionType.Constant && left.NodeType == ExpressionType.Parameter && left.Type != right.Type)
                {
                    // Here the left side is retyped to TNode, not to the constant's type, so
                    // NullableEquality receives the raw node value.
                    left = Expression.Parameter(typeof(TNode), left.ToString());
                }

                // A name-only GetMethod, so NullableEquality must have a single overload on the
                // extension type.
                var equalsMethod = ExpressionExtension.GetMethod(NullableEquality).MakeGenericMethod(right.Type);

                return Expression.Call(extensionsInstanceExpression, equalsMethod, expressionTypeExpression, left, right);
            }
            else if (right.Type == typeof(Version))
            {
                Expression expressionTypeExpression = Expression.Constant(expressionType, typeof(ExpressionType));

                // Left is retyped to Version so both arguments to the generic TypeEquality call
                // share the constant's type.
                if (right.NodeType == ExpressionType.Constant && left.NodeType == ExpressionType.Parameter && left.Type != right.Type)
                {
                    left = Expression.Parameter(typeof(Version), left.ToString());
                }

                // This call passes the extensions instance, as the UemVersion branch below does
                // for the same method name.
                return Expression.Call(
                    extensionsInstanceExpression,
                    ExpressionExtension.GetMethod(TypeEquality).MakeGenericMethod(right.Type),
                    expressionTypeExpression,
                    left,
                    right
                    );
            }
            else if (right.Type == typeof(UemVersion))
            {
                Expression expressionTypeExpression = Expression.Constant(expressionType, typeof(ExpressionType));

                if (right.NodeType == ExpressionType.Constant && left.NodeType == ExpressionType.Parameter && left.Type != right.Type)
                {
                    // Same retyping as the Version branch, this time to UemVersion.
                    left = Expression.Parameter(typeof(UemVersion), left.ToString());
                }

                var equalsMethod = ExpressionExtension.GetMethod(TypeEquality).MakeGenericMethod(right.Type);

                return Expression.Call(extensionsInstanceExpression, equalsMethod, expressionTypeExpression, left, right);
            }

            return BinaryExpression(expressionType, left, right);
        }

        /// <summary>
        /// The reflected WhereAny and WhereAll both take (TNode, string[], Func&lt;TNode,
        /// bool&gt;); a different signature makes GetMethod return null.
        /// </summary>
        internal Expression WhereAnyExpression(Expression parameterExpression, Expression propertyKeyValueExpression)
        {
            var methodInfo = ExpressionExtension.GetMethod(WhereAny, new[] { typeof(TNode), typeof(string[]), typeof(Func<TNode, bool>) });

            return WhereExpression(parameterExpression, propertyKeyValueExpression, methodInfo);
        }

        internal Expression WhereAllExpression(Expression parameterExpression, Expression propertyKeyValueExpression)
        {
            var methodInfo = ExpressionExtension.GetMethod(WhereAll, new[] { typeof(TNode), typeof(string[]), typeof(Func<TNode, bool>) });

            return WhereExpression(parameterExpression, propertyKeyValueExpression, methodInfo);
        }

        /// <summary>
        /// Chooses the helper by the static array type: only long[] and string[] have typed paths,
        /// and any other array type goes through the object[] overload.
        /// </summary>
        internal Expression InExpression(Expression parameterExpression, Expression arrayExpression)
        {
            if (arrayExpression.Type == typeof(long[]))
            {
                return LongInExpression(parameterExpression, arrayExpression);
            }
            else if (arrayExpression.Type == typeof(string[]))
            {
                return StringInExpression(parameterExpression, arrayExpression);
            }
            else
            {
                return DefaultInExpression(parameterExpression, arrayExpression);
            }
        }

        internal Expression ContainsExpression(Expression parameterExpression, Expression arrayExpression)
        {
            if (arrayExpression.Type == typeof(long[]))
            {
                return LongContainsExpression(parameterExpression, arrayExpression);
            }
            else if (arrayExpression.Type == typeof(string[]))
            {
                return StringContainsExpression(parameterExpression, arrayExpression);
            }
            else
            {
                return DefaultContainsExpression(parameterExpression, arrayExpression);
            }
        }

        /// <summary>
        /// For long[] this reuses LongContainsExpression; only string[] gets the pattern-matching
        /// ArrayAnyLike path.
        /// </summary>
        internal Expression LikeExpression(Expression parameterExpression, Expression arrayExpression)
        {
            if (arrayExpression.Type == typeof(long[]))
            {
                return LongContainsExpression(parameterExpression, arrayExpression);
            }
            else if (arrayExpression.Type == typeof(string[]))
            {
                return StringLikeExpression(parameterExpression, arrayExpression);
            }
            else
            {
                return DefaultContainsExpression(parameterExpression, arrayExpression);
            }
        }

        internal Expression Like(Expression parameter, Expression literal)
        {
            // The operand is always rebuilt as a string parameter, whatever its original type.
            parameter = Expression.Parameter(typeof(string), parameter.ToString());
            MethodInfo method = ExpressionExtension.GetMethod(LikeMethod, new[] { typeof(string), typeof(string) });

            return Expression.Call(extensionsInstanceExpression, method, parameter, literal);
        }

        /// <summary>
        /// Value-typed element types use NullableIn with a nullable parameter so a missing value
        /// can reach the method; reference types use InMethod with the element type as is.
        /// </summary>
        internal Expression In(Expression parameter, Expression literal)
        {
            MethodInfo method;

            // literal must have an array type. For any other type GetElementType returns null and
            // the IsValueType check throws NullReferenceException.
            Type literalType = literal.Type.GetElementType();

            if (literalType.IsValueType)
            {
                parameter = Expression.Parameter(typeof(Nullable<>).MakeGenericType(literalType), parameter.ToString());
                method = ExpressionExtension.GetMethod(NullableIn).MakeGenericMethod(literalType);
            }
            else
            {
                parameter = Expression.Parameter(literalType, parameter.ToString());
                method = ExpressionExtension.GetMethod(InMethod).MakeGenericMethod(literalType);
            }

            return Expression.Call(extensionsInstanceExpression, method, parameter, literal);
        }

        internal Expression Contains(Expression parameter, Expression literal)
        {
            var literalType = literal.Type.GetElementType();

            MethodInfo method;
            // Both branches retype the parameter to TArray; they differ only in which generic
            // method is chosen, NullableContains for Guid and the generic ContainsMethod overload
            // otherwise.
            if (literalType == typeof(Guid))
            {
                parameter = Expression.Parameter(typeof(TArray), parameter.ToString());
                method = ExpressionExtension.GetMethod(NullableContains).MakeGenericMethod(literalType);
            }
            else
            {
                parameter = Expression.Parameter(typeof(TArray), parameter.ToString());
                // Single picks the one open generic overload among same-named ones and throws if
                // there are none or several.
                method = ExpressionExtension.GetMethods().Single(m => m.Name == ContainsMethod && m.ContainsGenericParameters).MakeGenericMethod(literalType);
            }

            return Expression.Call(extensionsInstanceExpression, method, parameter, literal);
        }

        internal Expression Intersects(Expression parameter, Expression literal)
        {
            MethodInfo method;

            var literalType = literal.Type.GetElementType();

            if (literalType == typeof(Guid))
            {
                parameter = Expression.Parameter(typeof(TArray), parameter.ToString());
                // Unlike the other lookups, this one passes explicit Instance and Public binding
                // flags.
                method = ExpressionExtension.GetMethod(NullableIntersects, BindingFlags.Instance | BindingFlags.Public).MakeGenericMethod(literalType);
            }
            else
            {
                parameter = Expression.Parameter(typeof(TArray), parameter.ToString());
                method = ExpressionExtension.GetMethods().Single(m => m.Name == IntersectsMethod && m.ContainsGenericParameters).MakeGenericMethod(literalType);
            }

            return Expression.Call(extensionsInstanceExpression, method, parameter, literal);
        }

        /// <summary>
        /// Any type other than Version, UemVersion and Guid? falls through to ParseLong, including
        /// a non-nullable Guid.
        /// </summary>
        internal Expression ChangeType(Expression parameterExpression, Type type)
        {
            if (type == typeof(Version))
            {
                return ParseExpression(parameterExpression, ParseVersion);
            }
            else if(type == typeof(UemVersion))
            {
                return ParseExpression(parameterExpression, ParseUemVersion);
            }
            else if (type == typeof(Guid?))
            {
                return ParseExpression(parameterExpression, ParseGuid);
            }

            return ParseExpression(parameterExpression, ParseLong);
        }

        /// <summary>
        /// Creates a the Where Expression
        /// TNode.Where(value => value != null && value.PlatformId == literal);
        /// </summary>
        private Expression WhereExpression(Expression parameter, Expression propertyKeyValueExpression, MethodInfo whereMethodInfo)
        {
            // A dotted text such as "a.b.c" becomes ["a","b","c"], passed to the Where method as
            // the path to walk.
            var paramListStr = parameter.ToString().Split('.');

            ParameterExpression anyPopExpression = Expression.Parameter(typeof(TNode), WhereLambdaParamName);
            ConstantExpression paramList = Expression.Constant(paramListStr, typeof(string[]));

            // The shared counter makes each predicate parameter name distinct, such as arrItem1
            // then arrItem2 for nested calls.
            WhereExpressionCounter.Count++;
            var arrItem = $"arrItem{WhereExpressionCounter.Count}";
            var predicateExpression = Expression.Parameter(typeof(TNode), arrItem);
            // The lambda's body is the caller's expression as given; the new arrItem parameter is
            // not substituted into it here.
            var lambdaExpression = Expression
                .Lambda<Func<TNode, bool>>(propertyKeyValueExpression, predicateExpression);

            return Expression.Call(
                extensionsInstanceExpression,
                whereMethodInfo,
                anyPopExpression,
                paramList,
                lambdaExpression
            );
        }

        /// <summary>
        /// Determines the expression based on parameter type
        /// [10, 11].Contains(TargetingRulesPropertyValue[event-custom-growth]) (long[], string[], ...)
        /// Object.Contains(TargetingRulesPropertyValue[event-custom-growth]) - (default)
        /// </summary>
        private Expression LongInExpression(Expression parameterExpression, Expression arrayExpression)
        {
            // A non-long operand is replaced by a long parameter so it matches the (long[], long)
            // overload.
            if (parameterExpression.Type != typeof(long))
            {
                parameterExpression = Expression.Parameter(typeof(long), parameterExpression.ToString());
            }

            // A null from a missing or differently typed overload turns into
            // InvalidOperationException at the call below.
            var method = ExpressionExtension.GetMethod(ContainsMethod, new[] { typeof(long[]), typeof(long) });

            return Expression.Call(
                extensionsInstanceExpression,
                method ?? throw new InvalidOperationException(),
                arrayExpression,
                parameterExpression
                );
        }

        /// <summary>
        /// Same as the long path, using the (string[], string) overload of ContainsMethod.
        /// </summary>
        private Expression StringInExpression(Expression parameterExpression, Expression arrayExpression)
        {
            if (parameterExpression.Type != typeof(string))
            {
                parameterExpression = Expression.Parameter(typeof(string), parameterExpression.ToString());
            }

            var method = ExpressionExtension.GetMethod(ContainsMethod, new[] { typeof(string[]), typeof(string) });

            return Expression.Call(
                extensionsInstanceExpression,
                method ?? throw new InvalidOperationException(),
                arrayExpression,
                parameterExpression
                );
        }

        /// <summary>
        /// The parameter is not retyped here, so the array and operand must already fit object[]
        /// and object.
        /// </summary>
        private Expression DefaultInExpression(Expression parameterExpression, Expression arrayExpression)
        {
            var method = ExpressionExtension.GetMethod(ContainsMethod, new[] { typeof(object[]), typeof(object) });

            return Expression.Call(
                extensionsInstanceExpression,
                method ?? throw new InvalidOperationException(),
                arrayExpression,
                parameterExpression
                );
        }

        /// <summary>
        /// The ArrayContains overload looked up here takes IReadOnlyList&lt;long&gt; first, so the
        /// long[] literal is passed as that interface.
        /// </summary>
        private Expression LongContainsExpression(Expression parameterExpression, Expression arrayExpression)
        {
            parameterExpression = Expression.Parameter(typeof(TArray), parameterExpression.ToString());

            var method = ExpressionExtension.GetMethod(ArrayContains, new[] { typeof(IReadOnlyList<long>), typeof(TArray) });

            return Expression.Call(
                extensionsInstanceExpression,
                method ?? throw new InvalidOperationException(),
                arrayExpression,
                parameterExpression
                );
        }

        /// <summary>
        /// For string[] the operand becomes a TNode parameter, unlike the long and default paths,
        /// which use TArray.
        /// </summary>
        private Expression StringContainsExpression(Expression parameterExpression, Expression arrayExpression)
        {
            parameterExpression = Expression.Parameter(typeof(TNode), parameterExpression.ToString());

            var method = ExpressionExtension.GetMethod(ArrayContains, new[] { typeof(string[]), typeof(TNode) });

            return Expression.Call(
                extensionsInstanceExpression,
                method ?? throw new InvalidOperationException(),
                arrayExpression,
                parameterExpression
                );
        }

        /// <summary>
        /// Same shape as StringContainsExpression but calls ArrayAnyLike, the pattern-matching test
        /// over the string list.
        /// </summary>
        private Expression StringLikeExpression(Expression parameterExpression, Expression arrayExpression)
        {
            parameterExpression = Expression.Parameter(typeof(TNode), parameterExpression.ToString());

            var method = ExpressionExtension.GetMethod(ArrayAnyLike, new[] { typeof(string[]), typeof(TNode) });

            return Expression.Call(
                extensionsInstanceExpression,
                method ?? throw new InvalidOperationException(),
                arrayExpression,
                parameterExpression
                );
        }

        /// <summary>
        /// Fallback for other array types, matching the (object[], TArray) overload of
        /// ArrayContains.
        /// </summary>
        private Expression DefaultContainsExpression(Expression parameterExpression, Expression arrayExpression)
        {
            parameterExpression = Expression.Parameter(typeof(TArray), parameterExpression.ToString());

            var method = ExpressionExtension.GetMethod(ArrayContains, new[] { typeof(object[]), typeof(TArray) });

            return Expression.Call(
                extensionsInstanceExpression,
                method ?? throw new InvalidOperationException(),
                arrayExpression,
                parameterExpression
                );
        }

        /// <summary>
        /// Every parse method is looked up with a single object parameter, so the operand is passed
        /// as is without conversion.
        /// </summary>
        private Expression ParseExpression(Expression parameterExpression, string methodName)
        {
            var parseGuidMethod = ExpressionExtension.GetMethod(methodName, new[] { typeof(object) });

            return Expression.Call(extensionsInstanceExpression, parseGuidMethod ?? throw new InvalidOperationException(), parameterExpression);
        }
    }
}
