using System;
using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Client.Core
{
    /// <summary>
    /// A service proxy that owns its HTTP client and releases it when disposed.
    /// </summary>
    internal interface IDisposableService : IService, IDisposable
    {
    }
}
