using System.Threading.Tasks;
using EvviNo.Hub.Common;

namespace EvviNo.WUA.Diagnostic.Business.LogProcessor
{
    /// <summary>
    /// Contract for handling one log file, returning its outcome as a result.
    /// </summary>
    public interface ILogProcessor
    {
        /// <summary>
        /// ProcessLogAsync for the given log file
        /// </summary>
        Task<LogProcessorResult> ProcessLogAsync(string filePath);
    }
}
