using System;
using System.Diagnostics.CodeAnalysis;
using EvviNo.Hub.SfdAgent.Diagnostics;
using static EvviNo.Hub.SfdAgent.Diagnostics.Logger;

namespace EvviNo.Hub.SfdAgent.Deployment.WindowsUpdates
{
    /// <summary>
    /// Production WUA COM session wrapper.
    /// Excluded from direct code coverage because it directly instantiates COM types
    /// via RCW dynamic binding and cannot be meaningfully unit-tested without a live COM runtime.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class UpdateSessionWrapper : IUpdateSessionWrapper
    {
        public object Search()
        {
            try
            {
                Type sessionType = Type.GetTypeFromProgID("Microsoft.Update.Session");
                dynamic currentSession = Activator.CreateInstance(sessionType);
                dynamic updateSearcher = currentSession.CreateUpdateSearcher();
                dynamic searchResult = updateSearcher.Search("IsInstalled=1");
                return searchResult.Updates;
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException ex)
            {
                TraceSource.Error($"Runtime binder error during update search: {ex.Message}");
                return null;
            }
            catch (Exception ex)
            {
                TraceSource.Error($"Error during update search: {ex.Message}");
                return null;
            }
        }
    }
}
