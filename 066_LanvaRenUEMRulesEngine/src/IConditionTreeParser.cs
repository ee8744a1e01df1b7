using LanvaRen.UEM.RulesEngine.QueryBuilder;

namespace LanvaRen.UEM.RulesEngine
{
    /// <summary>
    /// Represents parser that could create <see cref="ConditionTree" /> from expression string
    /// </summary>
    public interface IConditionTreeParser
    {
        /// <summary>
        /// Create <see cref="ConditionTree" /> from expression string
        /// </summary>
        /// <param name="expression">Expression</param>
        /// <returns>A <see cref="ConditionTree" /> object that could be used to create query</returns>
        ConditionTree ParseConditionTree(string expression);
        /// <summary>
        /// Create <see cref="Rule" /> from expression string
        /// </summary>
        /// <param name="expression">Expression</param>
        /// <returns>A <see cref="Rule" /> object that could be used to create query</returns>
        Rule ParseRule(string expression);
    }
}
