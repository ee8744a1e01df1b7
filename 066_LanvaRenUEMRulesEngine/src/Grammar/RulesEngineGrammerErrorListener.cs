/*
 * Gathers syntax errors reported by an ANTLR recognizer into one text buffer and, when a writer is
 * given, echoes each one to it; callers read Errors after parsing to learn whether anything
 * failed.
 */
using System.IO;
using System.Text;
using Antlr4.Runtime;

namespace LanvaRen.UEM.RulesEngine.Grammar
{
    internal class RulesEngineGrammerErrorListener : BaseErrorListener
    {
        public string Errors
        {
            get
            {
                // Null rather than an empty string signals that no error was reported.
                if (sb.Length == 0)
                {
                    return null;
                }
                return sb.ToString();
            }
        }

        public override void SyntaxError(TextWriter output, IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
        {
            var inputMsg = $"{line}:{charPositionInLine} {msg}";
            if (sb.Length> 0)
            {
                sb.Append('\n');
            }
            sb.Append(inputMsg);
            if (output != null)
            {
                output.WriteLine(inputMsg);
            }
        }

        private readonly StringBuilder sb = new StringBuilder();
    }
}
