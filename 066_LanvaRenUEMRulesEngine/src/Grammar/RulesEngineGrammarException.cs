/*
 * Exception type for rule-grammar failures, with a message and an optional inner exception; the
 * protected constructor rebuilds it from serialized data.
 */
using System;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.RulesEngine.Grammar
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    internal class RulesEngineGrammarException : Exception
    {
        public RulesEngineGrammarException(string message, Exception innerException = null): base(message, innerException)
        {
        }

        protected RulesEngineGrammarException(SerializationInfo info, StreamingContext context): base(info, context)
        {
        }
    }
}
