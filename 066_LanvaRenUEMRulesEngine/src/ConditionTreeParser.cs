/*
 * Turns rule text into structures by running the V2 grammar parser and passing the first child of
 * the parseRules context to ConditionTreeVisitor. ParseConditionTree returns that ConditionTree as
 * it is. ParseRule feeds it through RuleHelper.BuildRule into a fresh root Rule and returns the
 * root's first child. Null, empty or whitespace input makes both methods return null without
 * parsing.
 */
using LanvaRen.UEM.RulesEngine.Grammar.V2;
using LanvaRen.UEM.RulesEngine.QueryBuilder;
using LanvaRen.UEM.RulesEngine.Visitor;

namespace LanvaRen.UEM.RulesEngine
{
    public class ConditionTreeParser : IConditionTreeParser
    {
        private readonly IRulesParserFactory<RulesEngineGrammarV2Parser> _parser;
        private readonly ConditionTreeVisitor              _visitor;

        public ConditionTreeParser(
            IRulesParserFactory<RulesEngineGrammarV2Parser> parser,
            ConditionTreeVisitor visitor)
        {
            _parser  = parser;
            _visitor = visitor;
        }

        public ConditionTree ParseConditionTree(string expression)
        {
            if (string.IsNullOrWhiteSpace(expression))
            {
                return null;
            }

            var context = _parser.CreateParser(expression).parseRules();
            var tree    = _visitor.Visit(context.GetChild(0));
            return tree;
        }

        public Rule ParseRule(string expression)
        {
            if (string.IsNullOrWhiteSpace(expression))
            {
                return null;
            }

            var context = _parser.CreateParser(expression).parseRules();
            var tree    = _visitor.Visit(context.GetChild(0));
            var rule    = new Rule();
            RuleHelper.BuildRule(tree, rule);
            // The root only collects what BuildRule adds to it, so its first entry is the
            // top-level group or single comparison.
            return rule.Rules[0];
        }
    }
}
