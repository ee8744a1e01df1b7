namespace Intel.Ccs.Client
{
    using Intel.Ccs.Client.Abstractions;

    /// <summary>
    ///     Log options class.
    /// </summary>
    public abstract class LogOptions
    {
        /// <summary>
        ///     Gets or sets log level. The default value is <see cref="Abstractions.LogLevel.Warning"/>.
        ///     Disable any logging by setting it to <see cref="Abstractions.LogLevel.None"/>.
        /// </summary>
        public LogLevel LogLevel { get; set; } = LogLevel.Warning;
    }
}
