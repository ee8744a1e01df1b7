namespace EvviNo.Hub.Sdk.ClientPlatform.Client
{
    /// <summary>
    /// Represents a correlation id
    /// </summary>
    public readonly struct CorrelationId
    {
        /// <summary>
        /// The correlation value.
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Create a new correlation id instance.
        /// </summary>
        /// <param name="value">The correlation value.</param>
        public CorrelationId(string value)
        {
            Value = value;
        }

        /// <summary>
        /// Returns the  <see cref="string" /> of this correlation id instance.
        /// </summary>
        /// <returns>The correlation id as string.</returns>
        public override string ToString()
        {
            return Value;
        }
    }
}
