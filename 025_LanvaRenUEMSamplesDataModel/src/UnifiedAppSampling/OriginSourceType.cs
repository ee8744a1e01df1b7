/*
 * Lists the sources app bytes came from, as protobuf enum numbers 0 to 6.
 */
namespace LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling
{
    /// <summary>
    /// Source Type from which an app byte(s) were installed on the device
    /// </summary>
    public enum OriginSourceType
    {
        [global::Google.Protobuf.Reflection.OriginalName("NONE")]
        None = 0,
        [global::Google.Protobuf.Reflection.OriginalName("P2P_BC")]
        P2PBc = 1,
        [global::Google.Protobuf.Reflection.OriginalName("CDN")]
        Cdn = 2,
        [global::Google.Protobuf.Reflection.OriginalName("AW")]
        Aw = 3,
        [global::Google.Protobuf.Reflection.OriginalName("P2P")]
        P2P = 4,
        /// <summary>
        /// Combinations are their own codes, not bit flags: CdnAw is 5, while Cdn (2) ORed with Aw
        /// (3) gives 3, so match values whole.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("CDN_AW")]
        CdnAw = 5,
        [global::Google.Protobuf.Reflection.OriginalName("P2P_CDN_AW")]
        P2PCdnAw = 6,
    }
}
