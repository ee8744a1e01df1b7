namespace LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling
{
    /// <summary>
    /// LanvaRen application types
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>
        /// APPLICATION_TYPE_UNKNOWN
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("APPLICATION_TYPE_UNKNOWN")]
        Unknown = 0,
        /// <summary>
        ///  Application is from an internal (hosted in Lanvaren) source
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("INTERNAL")]
        Internal = 1,
        /// <summary>
        /// Application is from a public (e.g. iTunes) source
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("PUBLIC")]
        Public = 2,
        /// <summary>
        /// Application is from a business to business source
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("CUSTOMB2B")]
        Customb2B = 3,
        /// <summary>
        /// Application is a URL
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("WEB")]
        Web = 4,
        /// <summary>
        /// Application is from a product
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("PRODUCT")]
        Product = 5,
        /// <summary>
        /// Application was not originally managed by LanvaRen.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("UNMANAGED")]
        Unmanaged = 6,
    }
}
