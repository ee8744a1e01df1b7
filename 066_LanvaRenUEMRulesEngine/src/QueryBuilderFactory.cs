/*
 * Resolves an IQueryBuilder from the service provider that RulesEngineFactory builds for a node
 * type, optionally for a given engine type; GetService yields null when no builder is registered.
 */
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.RulesEngine.QueryBuilder;
using Microsoft.Extensions.DependencyInjection;

namespace LanvaRen.UEM.RulesEngine
{
    [ExcludeFromCodeCoverage]
    public static class QueryBuilderFactory
    {
        public static IQueryBuilder GetRuleEngineQueryBuilder<TNode>()
        {
            return RulesEngineFactory.GetServiceProvider<TNode>().GetService<IQueryBuilder>();
        }

        public static IQueryBuilder GetRuleEngineQueryBuilder<TNode>(RulesEngineFactory.EngineType engineType)
        {
            return RulesEngineFactory.GetServiceProvider<TNode>(engineType).GetService<IQueryBuilder>();
        }
    }
}
