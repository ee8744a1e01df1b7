using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    /// <summary>
    /// The default debug logger which captures logs of rule evaluation details.
    /// </summary>
    /// <typeparam name="TKey">User defined key type.</typeparam>
    public class EvaluationDebugLogger<TKey> : IEvaluationDebugLogger where TKey : IRuleIdentifier
    {
        private readonly Action<StringBuilder> ruleIdentifierLogger;
        /// <summary>
        /// Every Append adds its operation, so the log covers all operations in call order.
        /// </summary>
        private Action<StringBuilder> evaluation;
        private StringBuilder log;

        /// <summary>
        /// Initializes a new instance of the EvaluationDebugLogger class.
        /// </summary>
        /// <param name="key">Rule Identifier.</param>
        public EvaluationDebugLogger(TKey key)
        {
            // Each run starts a fresh builder headed by the key, so repeated GetDiagnosticLog
            // calls do not pile up text.
            ruleIdentifierLogger = sb => log = new StringBuilder($"{key}");
        }

        /// <summary>
        /// Appends evaluation details of the expression.
        /// </summary>
        /// <param name="operationType">Operation.</param>
        /// <param name="result">True if operation results pass otherwise false.</param>
        /// <param name="operands">Operands.</param>
        public void Append(Operation operationType, bool result, params object[] operands)
        {
            evaluation += (sb) =>
            {
                // Adds a line break after the key before the operation details.
                log.AppendLine();
                // The interpolated string is used as the format, so braces inside operand or
                // operation text can make AppendFormat throw.
                sb.AppendFormat($"Op : {operationType}, Operands : ");
                foreach (var op in operands)
                {
                    if (op is IEnumerable && op is not string)
                    {
                        sb.Append('[');
                        foreach (var val in op as IEnumerable)
                        {
                            // Each item gets a trailing separator, e.g. [1, 2] is written as "[1,
                            // 2, ] ".
                            sb.Append(val).Append(", ");
                        }

                        sb.Append("] ");
                    }
                    else
                    {
                        sb.Append(op).Append(" ");
                    }
                }

                sb.Append(", Result : ").Append(result).AppendLine();
            };
        }

        /// <summary>
        /// Gets collected logs.
        /// </summary>
        /// <returns>Diagnostic Logs.</returns>
        public string GetDiagnosticLog()
        {
            // With no Append call there is nothing to report, and null is returned.
            if (evaluation is null)
            {
                return null;
            }

            // The header must be written first, because it creates the builder that the evaluation
            // text goes into.
            ruleIdentifierLogger(log);
            evaluation(log);
            return log.ToString();
        }
    }
}
