using System.Threading.Tasks;

namespace EvviNo.WUA.Diagnostic.Business.LogProcessor
{
    /// <summary>
    /// Chooses which log processor to use; selection may need asynchronous work.
    /// </summary>
    public interface ILogProcessorFactory
    {
        /// <summary>
        /// GetLogProcessor to return Class based on conditions
        /// </summary>
        /// <returns>ILogProcessor</returns>
        Task<ILogProcessor> GetLogProcessorAsync();
    }
}
