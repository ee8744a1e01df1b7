/*
 * Recursively converts a ConditionTree into nested Rule objects, adding a group or a comparison
 * under the given parent and then recursing into both children.
 */
using System;
using LanvaRen.UEM.RulesEngine.Enums;
using LanvaRen.UEM.RulesEngine.QueryBuilder;

namespace LanvaRen.UEM.RulesEngine
{
    internal static class RuleHelper
    {
        internal static void BuildRule(ConditionTree condition, Rule ruleGroup)
        {
            if (condition == null)
            {
                return;
            }

            // A logic node opens a new group when it is parenthesized or when its operator differs
            // from the parent group's operator. Otherwise it falls through to the last branch and
            // its children join the parent. For example, an unparenthesized a AND b AND c under an
            // AND group yields one flat group of three rules, while a AND (b AND c) keeps the
            // parenthesized pair as a nested group.
            if (condition.Condition != null
                && (condition.Parenthesized
                    || (condition.Attribute == null && condition.Condition != ruleGroup.Condition)))
            {
                var child = new Rule(RuleType.RULE_GROUP, null, condition.Condition, null, null);
                ruleGroup.Rules.Add(child);
                BuildRule(condition.Left, child);
                BuildRule(condition.Right, child);
            }
            else if (condition.Attribute != null)
            {
                var rule = new Rule(RuleType.RULE, condition.Operator, null, condition.Attribute, condition.Value);
                ruleGroup.Rules.Add(rule);
                BuildRule(condition.Left, rule);
                BuildRule(condition.Right, rule);
            }
            else
            {
                BuildRule(condition.Left, ruleGroup);
                BuildRule(condition.Right, ruleGroup);
            }
        }
    }
}
