/*
 * Lets discovery callers configure logging through the LogOptions members it inherits.
 */
using Intel.Ccs.Client.Core;

namespace Intel.Ccs.Client.Discovery
{
    public class ClientDiscoveryOptions : LogOptions
    {
    }
}
