/*
 * Declares a public parser class holding nothing but an empty parameterless constructor, with
 * naming-style analyzer warnings suppressed and code coverage excluded.
 */
using System.Diagnostics.CodeAnalysis;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using DFA = Antlr4.Runtime.Dfa.DFA;

namespace LanvaRen.UEM.RulesEngine.Grammar
{
[System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated Code")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
public class RulesEngineGrammarParser {
    public RulesEngineGrammarParser() {
    }
}
}
