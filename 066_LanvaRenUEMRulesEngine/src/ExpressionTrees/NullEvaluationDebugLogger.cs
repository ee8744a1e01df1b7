/*
 * A do-nothing evaluation debug logger that discards every appended operation and always returns
 * an empty diagnostic log.
 */
namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    public class NullEvaluationDebugLogger : IEvaluationDebugLogger
    {
        public static readonly NullEvaluationDebugLogger Instance = new NullEvaluationDebugLogger();
        public void Append(Operation operationType, bool result, params object?[] operands)
        {
        }

        public string GetDiagnosticLog() => string.Empty;
    }
}
