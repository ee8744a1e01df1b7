#region

using System.Collections.Generic;

#endregion

namespace LanvaRen.UEM.SchemaRegistry.Events
{
    /// <summary>
    /// Allows control of how individual fields are computed for possible future Avro hash function
    /// implementation implementations.
    /// WSARCH-NA
    /// </summary>
    public interface ICustomHash
    {
        /// <summary>
        /// Each entry is hashed as a separate part, in the order yielded.
        /// </summary>
        IEnumerable<byte[]> GetHashableBytes();
    }
}
