using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.RulesEngine.QueryBuilder
{
    /// <summary>
    /// Query Builder Exception.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Serializable]
    public class QueryBuilderException : Exception
    {
        /// <summary>
        /// Gets or sets Error Code.
        /// </summary>
        public QueryBuilderErrorCode ErrorCode { get; set; }

        /// <summary>
        /// Initializes Query Builder Exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="errorCode">Error code.</param>
        /// <param name="innerException">Inner exception.</param>
        public QueryBuilderException(string message, QueryBuilderErrorCode errorCode, Exception innerException = null) : base(message, innerException)
        {
            // Kept alongside the message so callers can branch on the failure kind without parsing
            // text.
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Serialization constructor; ErrorCode is not restored from the SerializationInfo.
        /// </summary>
        protected QueryBuilderException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
