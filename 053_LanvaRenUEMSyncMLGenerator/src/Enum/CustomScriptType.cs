namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    public enum CustomScriptType
    {
        /// <summary>
        /// Zero value, used when no script type is set.
        /// </summary>
        Unknown,
        /// <summary>
        /// Input script typed by user through UI.
        /// </summary>
        Input,
        /// <summary>
        /// Blob id of script uploaded by user through UI.
        /// </summary>
        Upload
    }
}
