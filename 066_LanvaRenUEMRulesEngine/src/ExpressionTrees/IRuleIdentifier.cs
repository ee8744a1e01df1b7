namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    /// <summary>
    /// Represents the key for a <see cref="Rule{T}"/>
    /// </summary>
    public interface IRuleIdentifier
    {
        /// <summary>
        /// Render the RuleIdentifier as string to uniquely identify the rule
        /// </summary>
        /// <returns>A unique string that could be used to identify the rule</returns>
        string ToString();
    }
}
