/*
 * Exposes a replaceable cancellation source; Cancellation reads the current source's token on each
 * access.
 */
using System.Threading;

namespace EvviNo.Hub.Common
{
    public class CancellationWrapper : IProcessCancellationProvider
    {
        public CancellationToken Cancellation => CancellationSource.Token;

        public CancellationTokenSource CancellationSource { get; set; } = new CancellationTokenSource();
    }
}
