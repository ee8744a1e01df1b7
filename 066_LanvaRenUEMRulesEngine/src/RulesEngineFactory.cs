/*
 * Builds one dependency-injection container per supported pairing of JSON node type and engine
 * kind when the class is first used, then hands out the engine or the container for a requested
 * pairing. Four pairings exist: JToken with Linq or ExpressionTree, and JsonNode and JsonElement
 * with ExpressionTree only; any other request throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Nodes;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using LanvaRen.UEM.RulesEngine.Extensions;

namespace LanvaRen.UEM.RulesEngine
{
    [ExcludeFromCodeCoverage]
    public static class RulesEngineFactory
    {
        public static readonly TimeSpan RegexMatchTimeout = TimeSpan.FromSeconds(30);

        public enum EngineType
        {
            Linq,
            ExpressionTree,
        }

        /// <summary>
        /// Values are stored as object because each engine's generic type depends on the node type;
        /// the getters cast back using the key's TNode, which matches the stored engine's type.
        /// </summary>
        private static readonly IDictionary<(Type, EngineType), (object, object)> EngineMap;

        /// <summary>
        /// Runs once, before the class is first used; each engine is resolved here a single time,
        /// so every caller asking for a pairing shares one instance, and any failure here surfaces
        /// as TypeInitializationException on every later use of the class.
        /// </summary>
        static RulesEngineFactory()
        {
            EngineMap = new Dictionary<(Type, EngineType), (object, object)>();

            var serviceCollectionForJToken = new ServiceCollection();
            serviceCollectionForJToken.AddJTokenRulesEngineServiceCollection();
            var serviceProviderForJToken = serviceCollectionForJToken.BuildServiceProvider();

            // The container is stored with the engine so that GetServiceProvider can return the
            // same container the engine came from.
            EngineMap.Add(
                (typeof(JToken), EngineType.Linq),
                (serviceProviderForJToken, serviceProviderForJToken.GetService<IRulesEngine<Func<JToken, IDictionary<string, object>, IEvaluationDebugLogger, bool>, JToken, bool>>())
            );

            // JsonNode
            var serviceCollectionForJsonNode = new ServiceCollection();
            serviceCollectionForJsonNode.AddJsonNodeExpressionTreeRulesEngineServiceCollection();
            var serviceProviderForJsonNode = serviceCollectionForJsonNode.BuildServiceProvider();
            EngineMap.Add(
                (typeof(JsonNode), EngineType.ExpressionTree),
                (serviceProviderForJsonNode, serviceProviderForJsonNode.GetService<IRulesEngine<Func<JsonNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>, JsonNode, bool>>())
            );

            // JsonElement
            var serviceCollectionForJsonElement = new ServiceCollection();
            serviceCollectionForJsonElement.AddJsonElementExpressionTreeRulesEngineServiceCollection();
            var serviceProviderForJsonElement = serviceCollectionForJsonElement.BuildServiceProvider();
            EngineMap.Add(
                (typeof(JsonElement), EngineType.ExpressionTree),
                (serviceProviderForJsonElement, serviceProviderForJsonElement.GetService<IRulesEngine<Func<JsonElement, IDictionary<string, object>, IEvaluationDebugLogger, bool>, JsonElement, bool>>())
            );

            // JToken
            var serviceCollection = new ServiceCollection();
            serviceCollection.AddJTokenExpressionTreeRulesEngineServiceCollection();
            var serviceProvider = serviceCollection.BuildServiceProvider();

            // This second JToken entry differs only by engine type; without an explicit EngineType
            // argument, JToken callers get the Linq entry above.
            EngineMap.Add(
                (typeof(JToken), EngineType.ExpressionTree),
                (serviceProvider, serviceProvider.GetService<IRulesEngine<Func<JToken, IDictionary<string, object>, IEvaluationDebugLogger, bool>, JToken, bool>>())
            );
        }

        public static IRulesEngine<Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>, TNode, bool> GetRulesEngine<TNode>()
        {
            // Default choice: JToken maps to Linq and every other type to ExpressionTree, so
            // GetRulesEngine<JsonNode>() finds its entry while GetRulesEngine<string>() throws.
            return GetRulesEngine<TNode>(typeof(TNode) == typeof(JToken) ? EngineType.Linq : EngineType.ExpressionTree);
        }

        public static IRulesEngine<Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>, TNode, bool> GetRulesEngine<TNode>(EngineType engineType)
        {
            var key = (typeof(TNode), engineType);
            (object provider, object engine) result;
            // Lookup is by exact type, so a JToken subclass such as JObject falls to
            // ExpressionTree by default, has no entry and throws.
            if (EngineMap.TryGetValue(key, out result))
            {
                return (IRulesEngine<Func<TNode, IDictionary<string, object>, IEvaluationDebugLogger, bool>, TNode, bool>)result.engine;
            }

            throw new ArgumentException($"Unsupported type: {typeof(TNode).FullName} with engine type: {engineType}");
        }

        public static IServiceProvider GetServiceProvider<TNode>()
        {
            // Same default as GetRulesEngine, so the returned provider is the one behind the
            // engine that a default GetRulesEngine call returns.
            return GetServiceProvider<TNode>(typeof(TNode) == typeof(JToken) ? EngineType.Linq : EngineType.ExpressionTree);
        }

        public static IServiceProvider GetServiceProvider<TNode>(EngineType engineType)
        {
            var key = (typeof(TNode), engineType);
            (object provider, object engine) result;
            if (EngineMap.TryGetValue(key, out result))
            {
                return (IServiceProvider)result.provider;
            }

            throw new ArgumentException($"Unsupported type: {typeof(TNode).FullName} with engine type: {engineType}");
        }
    }
}
