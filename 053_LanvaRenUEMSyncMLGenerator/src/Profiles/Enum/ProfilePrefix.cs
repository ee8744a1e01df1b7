namespace LanvaRen.UEM.SyncML.Generator.Profiles.Enum
{
    /// <summary>
    /// Node paths that payload settings are appended to.
    /// </summary>
    public static class ProfilePrefix
    {
        public const string Antivirus = "./Vendor/MSFT/Policy/Config/Defender/";
    }

    /// <summary>
    /// SyncML command templates.
    /// </summary>
    public static class SyncMlLiterals
    {
        /// <summary>
        /// {0} CmdID, {1} node prefix, {2} node name.
        /// </summary>
        public const string DeleteCmd = "<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>{1}{2}</LocURI></Target></Item></Delete>";
    }

    /// <summary>
    /// Keys every profile payload entry carries.
    /// </summary>
    public static class PayloadConstant
    {
        public const string PayloadType = nameof(PayloadType);
    }

    /// <summary>
    /// PayloadType values.
    /// </summary>
    public static class PayloadType
    {
        public const string Antivirus = "com.lanvaren.winrt.antivirus";
    }
}
