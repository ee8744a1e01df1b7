using System;

namespace EvviNo.Hub.SfdAgent.Downloader
{
    /// <summary>
    /// Defines download source types
    /// </summary>
    [Flags]
    public enum DownloadSourceTypes
    {
        /// <summary>
        /// no source type is used
        /// </summary>
        None = 0x00000000,

        /// <summary>
        /// P2P via branch cache is used
        /// </summary>
        P2P_BC = 0x00000001,

        /// <summary>
        /// CDN is used
        /// </summary>
        CDN = 0x00000002,

        /// <summary>
        /// Local Origin is used
        /// </summary>
        AW = 0x00000004,

        /// <summary>
        /// P2P via Originators is used
        /// </summary>
        P2P = 0x00000008,

        /// <summary>
        /// Relay Server is used
        /// </summary>
        RS = 0x00000010
    }
}
