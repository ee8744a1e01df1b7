/*
 * Exposes the firewall's on/off flag for each network profile as an indexer that takes a profile
 * type.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using NetFwTypeLib;

namespace NetFwTypeLib
{
    [TypeIdentifier]
    [ComImport]
    [Guid("98325047-C671-4174-8D81-DEFCD3F03186")]
    public interface INetFwPolicy2
    {
        /// <summary>
        /// DispId 2 ties both accessors to the same COM property, and IndexerName sets the
        /// indexer's metadata name.
        /// </summary>
        [DispId(2)]
        [IndexerName("FirewallEnabled")]
        bool this[[In] NET_FW_PROFILE_TYPE2_ profileType]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            [param: In]
            set;
        }
    }
}
