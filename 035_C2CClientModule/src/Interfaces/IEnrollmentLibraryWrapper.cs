using System.Threading.Tasks;

namespace C2CClientModule.Interfaces
{
    internal interface IEnrollmentLibraryWrapper
    {
        /// <summary>
        /// Runs enrollment with a config string and returns its code.
        /// </summary>
        Task<int> Start(string config);
        void Stop();
    }
}
