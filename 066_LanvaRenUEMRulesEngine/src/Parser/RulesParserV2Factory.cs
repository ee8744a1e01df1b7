/*
 * Builds a new ANTLR pipeline for each call: the rules text goes into an input stream, then the V2
 * lexer, a token stream and the V2 parser. The parser is returned before anything is parsed, with
 * its default error listeners still attached.
 */
using LanvaRen.UEM.RulesEngine.Grammar.V2;
using Antlr4.Runtime;

namespace LanvaRen.UEM.RulesEngine.Parser
{
    /// <summary>
    /// Rules Parser V2 Factory. (Rules Engine Grammar V2).
    /// </summary>
    public class RulesParserV2Factory : IRulesParserFactory<RulesEngineGrammarV2Parser>
    {
        /// <inheritdoc />
        public RulesEngineGrammarV2Parser CreateParser(string rules)
        {
            return new RulesEngineGrammarV2Parser(
                new CommonTokenStream(
                    new RulesEngineGrammarV2Lexer(
                        new AntlrInputStream(rules))));
        }
    }
}
