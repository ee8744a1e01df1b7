/*
 * Registers complete rules-engine object graphs in a dependency-injection container, one method
 * per JSON model and evaluation style. Every method adds the schema registry, the condition-tree
 * visitor and parser, and the V2 parser factory, then a model-specific grammar visitor, operator
 * mapper, query builder and engine. Only the query builder is transient; the rest are singletons.
 * Each method registers the engine under its generic IRulesEngine interface, then re-exposes that
 * same instance through a narrower engine interface by resolving and casting.
 */
namespace LanvaRen.UEM.RulesEngine.Extensions;

using System;
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.RulesEngine.Expressions;
using LanvaRen.UEM.RulesEngine.Grammar.V2;
using LanvaRen.UEM.RulesEngine.Mapper;
using LanvaRen.UEM.RulesEngine.Parser;
using LanvaRen.UEM.RulesEngine.QueryBuilder;
using LanvaRen.UEM.RulesEngine.Transformer;
using LanvaRen.UEM.RulesEngine.Visitor;
using LanvaRen.UEM.SchemaRegistry.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

[ExcludeFromCodeCoverage]
public static class ServiceCollectionExtension
{
    /// <summary>
    /// This JToken engine is built with the expression extension and builder pair rather than an
    /// expression-tree grammar visitor, and it also needs an expression transformer.
    /// </summary>
    public static IServiceCollection AddJTokenRulesEngineServiceCollection(this IServiceCollection services)
    {
        services.AddSchemaRegistryDependencies();
        services.AddSingleton<ConditionTreeVisitor>();
        services.AddSingleton<JTokenExpressionExtension>();
        services.AddSingleton<JTokenExpressionBuilder>();
        // The factories forward the generic base types to the concrete singletons, so both
        // registrations resolve to one shared instance instead of two.
        services.AddSingleton<ExpressionExtension<JToken, JArray>> (s => s.GetService<JTokenExpressionExtension>());
        services.AddSingleton<ExpressionBuilder<JToken, JArray>>(s => s.GetService<JTokenExpressionBuilder>());
        services.AddSingleton<JTokenExpressionGrammarVisitor>();
        services.AddSingleton<IOperatorTypeMapper, JTokenSchemaRegistryMapper>();
        // Transient, so each resolution gets a fresh query builder, unlike every other service
        // here.
        services.AddTransient<IQueryBuilder, JTokenQueryBuilder>();
        services.AddSingleton<IExpressionTransformer, JTokenExpressionTransformer>();
        services.AddSingleton<IConditionTreeParser, ConditionTreeParser>();
        services.AddSingleton<IRulesParserFactory<RulesEngineGrammarV2Parser>, RulesParserV2Factory>();
        services.AddSingleton<IRulesEngine<Func<JToken, IDictionary<string, object>?, IEvaluationDebugLogger?, bool>, JToken, bool>, JTokenRulesEngine>();
        // The cast runs at resolution; if the registered engine does not implement
        // IJTokenRuleEngine, resolving this interface throws InvalidCastException.
        services.AddSingleton<IJTokenRuleEngine>(sp => (IJTokenRuleEngine)sp.GetService<IRulesEngine<Func<JToken, IDictionary<string, object>?, IEvaluationDebugLogger?, bool>, JToken, bool>>()!);

        return services;
    }

    /// <summary>
    /// Expression-tree engine over JsonNode input; no extension, builder or transformer
    /// registrations are needed here.
    /// </summary>
    public static IServiceCollection AddJsonNodeExpressionTreeRulesEngineServiceCollection(this IServiceCollection services)
    {
        services.AddSchemaRegistryDependencies();
        services.AddSingleton<ConditionTreeVisitor>();
        services.AddSingleton<JsonNodeExpressionTreeGrammarVisitor>();
        services.AddSingleton<IOperatorTypeMapper, JsonNodeSchemaRegistryMapper>();
        services.AddTransient<IQueryBuilder, JsonNodeQueryBuilder>();
        services.AddSingleton<IConditionTreeParser, ConditionTreeParser>();
        services.AddSingleton<IRulesParserFactory<RulesEngineGrammarV2Parser>, RulesParserV2Factory>();
        services.AddSingleton<IRulesEngine<Func<JsonNode, IDictionary<string, object>?, IEvaluationDebugLogger?, bool>, JsonNode, bool>, JsonNodeExpressionTreeRulesEngine>();
        services.AddSingleton<IJsonNodeRuleEngine>(sp => (IJsonNodeRuleEngine)sp.GetService<IRulesEngine<Func<JsonNode, IDictionary<string, object>?, IEvaluationDebugLogger?, bool>, JsonNode, bool>>()!);
        return services;
    }
    /// <summary>
    /// Registers the same IRulesEngine and IJTokenRuleEngine services as
    /// AddJTokenRulesEngineServiceCollection; if both are called on one collection, GetService
    /// returns the later registration.
    /// </summary>
    public static IServiceCollection AddJTokenExpressionTreeRulesEngineServiceCollection(this IServiceCollection services)
    {
        services.AddSchemaRegistryDependencies();
        services.AddSingleton<ConditionTreeVisitor>();
        services.AddSingleton<JTokenExpressionTreeGrammarVisitor>();
        services.AddSingleton<IOperatorTypeMapper, JTokenSchemaRegistryMapper>();
        services.AddTransient<IQueryBuilder, JTokenQueryBuilder>();
        services.AddSingleton<IConditionTreeParser, ConditionTreeParser>();
        services.AddSingleton<IRulesParserFactory<RulesEngineGrammarV2Parser>, RulesParserV2Factory>();
        services.AddSingleton<IRulesEngine<Func<JToken, IDictionary<string, object>?, IEvaluationDebugLogger?, bool>, JToken, bool>, JTokenExpressionTreeRulesEngine>();
        services.AddSingleton<IJTokenRuleEngine>(sp => (IJTokenRuleEngine)sp.GetService<IRulesEngine<Func<JToken, IDictionary<string, object>?, IEvaluationDebugLogger?, bool>, JToken, bool>>()!);
        return services;
    }

    public static IServiceCollection AddJsonElementExpressionTreeRulesEngineServiceCollection(this IServiceCollection services)
    {
        services.AddSchemaRegistryDependencies();
        services.AddSingleton<ConditionTreeVisitor>();
        services.AddSingleton<JsonElementExpressionTreeGrammarVisitor>();
        // The JsonElement engine reuses the JsonNode operator mapper and query builder; only the
        // grammar visitor and the engine are specific to JsonElement.
        services.AddSingleton<IOperatorTypeMapper, JsonNodeSchemaRegistryMapper>();
        services.AddTransient<IQueryBuilder, JsonNodeQueryBuilder>();
        services.AddSingleton<IConditionTreeParser, ConditionTreeParser>();
        services.AddSingleton<IRulesParserFactory<RulesEngineGrammarV2Parser>, RulesParserV2Factory>();
        services.AddSingleton<IRulesEngine<Func<JsonElement, IDictionary<string, object>?, IEvaluationDebugLogger?, bool>, JsonElement, bool>, JsonElementExpressionTreeRulesEngine>();
        services.AddSingleton<IJsonElementRuleEngine>(sp => (IJsonElementRuleEngine)sp.GetService<IRulesEngine<Func<JsonElement, IDictionary<string, object>?, IEvaluationDebugLogger?, bool>, JsonElement, bool>>()!);
        return services;
    }
}
