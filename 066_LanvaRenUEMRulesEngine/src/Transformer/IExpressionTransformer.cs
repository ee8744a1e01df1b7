/*
 * Contract that maps one LINQ expression tree to another and exposes a context
 * ParameterExpression.
 */
namespace LanvaRen.UEM.RulesEngine.Transformer
{
    using System.Linq.Expressions;

    public interface IExpressionTransformer
    {
        ParameterExpression ContextParameter { get; }

        Expression Transform(Expression expression);
    }
}
