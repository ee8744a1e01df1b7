/*
 * Declares a one-method contract that takes diagnostics options and a default-collection flag and
 * returns a string.
 */
using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;

namespace EvviNo.WUA.Diagnostic.Business.LogAggregator
{
    public interface IAggregator
    {
        /// <summary>
        /// Aggregate Log files
        /// </summary>
        string AggregateLogs(DiagnosticsOption diagnosticOption, bool useDefaultCollection);
    }
}
