/*
 * Contract for running a silent enrollment from a dictionary of named arguments, yielding the
 * resulting ExecutionStatus.
 */
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.ArgumentHandler
{
    public interface ISilentEnrollmentArgumentHandler
    {
        Task<ExecutionStatus> HandleSilentEnrollmentAsync(IDictionary<string, string> arguments);
    }
}
