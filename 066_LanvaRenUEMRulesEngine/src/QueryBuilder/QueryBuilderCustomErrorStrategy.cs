/*
 * An ANTLR error strategy that throws a plain Exception wrapping the ANTLR exception for input
 * mismatch and no viable alternative, instead of reporting them. QueryBuilder matches that inner
 * exception to pick its error code.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Antlr4.Runtime;

namespace LanvaRen.UEM.RulesEngine.QueryBuilder
{
    [ExcludeFromCodeCoverage]
    public class QueryBuilderCustomErrorStrategy : DefaultErrorStrategy
    {
        public static readonly QueryBuilderCustomErrorStrategy Instance = new QueryBuilderCustomErrorStrategy();

        protected override void ReportInputMismatch(Antlr4.Runtime.Parser recognizer, InputMismatchException e)
        {
            throw new Exception(e.Message, e);
        }

        protected override void ReportNoViableAlternative(Antlr4.Runtime.Parser recognizer, NoViableAltException e)
        {
            throw new Exception(e.Message, e);
        }
    }
}
