/*
 * Resolves service instances by type, either by a string key or without one, or returns every
 * instance registered for a type.
 */
using System.Collections.Generic;

namespace LanvaRen.UEM.WorkflowEngine.Factories
{
    public interface IServiceFactory
    {
        T GetInstance<T>(string key) where T : class;

        T GetInstance<T>() where T : class;

        IEnumerable<T> GetInstances<T>() where T : class;
    }
}
