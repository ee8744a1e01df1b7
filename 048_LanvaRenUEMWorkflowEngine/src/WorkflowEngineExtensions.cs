/*
 * Registers the workflow engine's services in a Microsoft dependency-injection container and
 * returns the same collection so calls can be chained. Step processors for Task, Parallel, Choice,
 * Wait and Succeed are registered as IStepProcessor through a keyed AddTransient overload, each
 * keyed by its StateType name and passed overwriteExistingMapping: true. Most other services are
 * registered as transient, so each resolution gets a new instance. ICorrelatorProvider and
 * IServiceFactory are singletons instead, so one instance of each serves the whole container.
 */
using System;
using System.Collections.Generic;

using LanvaRen.UEM.CorrelationManager.Correlator;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.RulesEngine;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Handlers;
using LanvaRen.UEM.WorkflowEngine.Factories;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Interfaces.Overrides;
using LanvaRen.UEM.WorkflowEngine.Services;
using LanvaRen.UEM.WorkflowEngine.Services.Overrides;
using LanvaRen.UEM.WorkflowEngine.StepProcessors;

using Microsoft.Extensions.DependencyInjection;

namespace LanvaRen.UEM.WorkflowEngine
{
    /// <summary>
    /// Extensions methods for Workflow Engine.
    /// </summary>
    public static class WorkflowEngineExtensions
    {
        /// <summary>
        /// Init WorkflowEngine
        /// </summary>
        /// <param name="serviceCollection">ServiceCollection that want to be config with WorkflowEngine</param>
        /// <returns>Instance of IServiceCollection</returns>
        public static IServiceCollection AddWorkflowEngine(this IServiceCollection serviceCollection)
        {
            // add individual step processors as IStepProcessor
            serviceCollection.AddTransient<IStepProcessor, TaskProcessor>(StateType.Task.ToString(), overwriteExistingMapping: true);
            // ParallelProcessor is registered twice, here under the Parallel key and later as
            // IParallelProcessor; since both are transient, the two resolutions do not share an
            // instance.
            serviceCollection.AddTransient<IStepProcessor, ParallelProcessor>(StateType.Parallel.ToString(), overwriteExistingMapping: true);
            serviceCollection.AddTransient<IStepProcessor, ChoiceProcessor>(StateType.Choice.ToString(), overwriteExistingMapping: true);
            serviceCollection.AddTransient<IStepProcessor, WaitProcessor>(StateType.Wait.ToString(), overwriteExistingMapping: true);

            // add parallel processor as a IParallelProcessor as well
            serviceCollection.AddTransient<IParallelProcessor, ParallelProcessor>();
            serviceCollection.AddTransient<IBranchProcessor, BranchProcessor>();
            // Succeed is registered with the same keyed overload as the other step processors, so
            // its key is StateType.Succeed's name.
            serviceCollection.AddTransient<IStepProcessor, SucceedProcessor>(StateType.Succeed.ToString(), overwriteExistingMapping: true);
            serviceCollection.AddTransient<IExecutionResultProcessor, ExecutionResultProcessor>();
            serviceCollection.AddTransient<IStepRetryer, StepExecutionRetryer>();
            serviceCollection.AddTransient<IStepCatcher, StepCatcher>();

            serviceCollection.AddTransient<IWorkflowExecutor, WorkflowExecutor>();
            serviceCollection.AddTransient<IWorkflowEngine, Services.WorkflowEngine>();

            serviceCollection.AddTransient<IWorkflowActionsProcessor, WorkflowActionsProcessor>();
            serviceCollection.AddTransient<IWorkflowTriggerProcessor, WorkflowTriggerProcessor>();

            serviceCollection.AddTransient<IWorkflowStepEventResultHandler, WorkflowStepEventResultHandler>();

            // A single correlator provider instance is shared by every transient service that
            // depends on it, for the lifetime of the container.
            serviceCollection.AddSingleton<ICorrelatorProvider, CorrelatorProvider>();

            serviceCollection.AddTransient<IChoiceExecutor, ChoiceExecutor>();

            serviceCollection.AddTransient<IRuleExecutor, RuleExecutor>();
            // Registered through a factory delegate, so each resolution calls
            // RulesEngineFactory.GetRulesEngine<JToken>(). The rules engine works on JToken inputs
            // and bool results, with rules in the form Func<JToken, IDictionary<string, object>,
            // IEvaluationDebugLogger, bool>.
            serviceCollection.AddTransient<IRulesEngine<Func<Newtonsoft.Json.Linq.JToken, IDictionary<string, object>, IEvaluationDebugLogger, bool>, Newtonsoft.Json.Linq.JToken, bool>>(sp => RulesEngineFactory.GetRulesEngine<Newtonsoft.Json.Linq.JToken>());

            serviceCollection.AddTransient<IDeviceContextProvider, DefaultDeviceContextProvider>();
            // ServiceFactory is created once and reused by every consumer that resolves
            // IServiceFactory.
            serviceCollection.AddSingleton<IServiceFactory, ServiceFactory>();

            // Global context policy evaluator
            serviceCollection.AddTransient<ITimeWindowPolicyEvaluator, TimeWindowPolicyEvaluator>();

            // Overrides creator
            serviceCollection.AddTransient<IStepOverrideCreator, StepOverrideCreator>();

            // Return 
            return serviceCollection;
        }
    }
}
