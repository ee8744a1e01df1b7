/*
 * Decides whether enrollment should be deferred, checking the user session by default, and stores
 * the enrollment arguments in the database.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.DeferredEnrollment
{
    public interface IDeferredEnrollmentHelper
    {
        Task<bool> ShouldDeferEnrollAsync(bool checkUserSession = true);

        Task<ExecutionResult> SaveArgumentsInDbAsync(IDictionary<string, string> arguments);
    }
}
