/*
 * Rewrites an expression tree so that its parameters read data from a JToken. The innermost
 * lambda's own parameter, and the parameter with the reserved name, pass through or map to the
 * root. Any other parameter is replaced by indexer lookups on the current context, one per
 * dot-separated name segment, followed by a conversion to the parameter's declared type. Each
 * Transform call uses a new visitor, so its context stack always starts with only the root
 * parameter.
 */
using LanvaRen.UEM.RulesEngine.Expressions;
using LanvaRen.UEM.RulesEngine.Extensions;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace LanvaRen.UEM.RulesEngine.Transformer;

internal sealed class JTokenExpressionTransformer : IExpressionTransformer
{
    private readonly JTokenExpressionBuilder expressionBuilder;

    /// <summary>
    /// Created once per transformer, so every Transform call on this instance refers to the same
    /// root parameter.
    /// </summary>
    public ParameterExpression ContextParameter { get; } = Expression.Parameter(typeof(JToken), "context");

    public JTokenExpressionTransformer(JTokenExpressionBuilder expressionBuilder)
    {
        this.expressionBuilder = expressionBuilder;
    }

    public Expression Transform(Expression expression)
    {
        return new InnerExpressionVisitor(ContextParameter, expressionBuilder).Visit(expression);
    }

    private sealed class InnerExpressionVisitor : ExpressionVisitor
    {
        private readonly ParameterExpression rootParameter;
        private readonly Stack<ParameterExpression> contextParameterStack = new Stack<ParameterExpression>();
        private readonly JTokenExpressionBuilder expressionBuilder;

        internal InnerExpressionVisitor(ParameterExpression rootParameter, JTokenExpressionBuilder expressionBuilder)
        {
            // The root sits at the bottom of the stack, so parameters outside any lambda resolve
            // against it.
            contextParameterStack.Push(rootParameter);
            this.rootParameter = rootParameter;
            this.expressionBuilder = expressionBuilder;
        }

        protected override Expression VisitLambda<T>(Expression<T> node)
        {
            // Single() throws unless the lambda has exactly one parameter. Its parameter becomes
            // the context while the body is visited and is popped afterwards, so names inside
            // nested lambdas resolve against the closest lambda.
            contextParameterStack.Push(node.Parameters.Single());
            var expression =  base.VisitLambda(node);
            contextParameterStack.Pop();
            return expression;
        }

        protected override Expression VisitParameter(ParameterExpression node)
        {
            // A parameter with this exact name always maps to the root context, even inside nested
            // lambdas.
            if (node.Name == "<special_name>")
            {
                return rootParameter;
            }

            Expression result = contextParameterStack.Peek();

            // The current lambda's own parameter is kept as is rather than treated as a path.
            if (result == node)
            {
                return result;
            }

            // For a parameter named "device.os", this builds context["device"]["os"] through the
            // JToken string indexer.
            foreach (var prop in node.Name.Split('.'))
                result = Expression.Property(result, "Item", Expression.Constant(prop));

            if (node.Type == typeof(JToken))
            {
                return result;
            }

            if (node.Type.IsArray || node.Type == typeof(JArray))
                return Expression.Convert(result, typeof(JArray));

            // Equality check on these types fail because of the way
            // Newtonsoft deserializes JSON token.
            if (node.Type == typeof(long) || node.Type == typeof(Version) || node.Type == typeof(Guid?))
            {
                // For these types the token becomes an object first, and the builder's ChangeType
                // then converts that object to the target type.
                var toObjectMethod = JsonEx.JTokenToObjectMethodDefinition
                                            .MakeGenericMethod(typeof(object));

                var objectMethodCall = Expression.Call(null, toObjectMethod, result);

                return expressionBuilder.ChangeType(objectMethodCall, node.Type);
            }

            // For other types, ToObject<T> converts the token straight to the parameter's type.
            var method = JsonEx.JTokenToObjectMethodDefinition
                                            .MakeGenericMethod(node.Type);

            return Expression.Call(null, method, result);
        }
    }
}
