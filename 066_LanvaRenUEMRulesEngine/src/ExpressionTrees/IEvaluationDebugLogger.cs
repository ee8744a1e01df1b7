/*
 * Records each operation's result and operands, then returns a diagnostic log string.
 */
namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    public interface IEvaluationDebugLogger
    {
        void Append(Operation operationType, bool result, params object[] operands);
        string GetDiagnosticLog();
    }
}
