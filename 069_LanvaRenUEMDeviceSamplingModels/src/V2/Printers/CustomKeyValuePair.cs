namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers
{
    /// <summary>
    /// Custom payload model.
    /// </summary>
    public class CustomKeyValuePair
    {
        /// <summary>
        /// Gets or sets custom key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets custom value.
        /// </summary>
        public string Value { get; set; }
    }
}
