using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.Wrappers
{
    internal interface ISemaphoreSlimWrapper
    {
        Task WaitAsync(CancellationToken cancellationToken);

        int Release();
    }
}
