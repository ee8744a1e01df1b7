/*
 * Delegates to EnrollmentLibrary's Start and Stop. Start runs synchronously and returns an already
 * completed task holding its integer result.
 */
using C2CClientModule.Interfaces;
using System.Threading.Tasks;

namespace C2CClientModule.wrappers
{
    internal class EnrollmentLibraryWrapper : IEnrollmentLibraryWrapper
    {
        public Task<int> Start(string config)
        {
            int cFromRust = EnrollmentLibrary.Start(config);
            return Task.FromResult(cFromRust);
        }

        public void Stop()
        {
            EnrollmentLibrary.Stop();
        }
    }
}
