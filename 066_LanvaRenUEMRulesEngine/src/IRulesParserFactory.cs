namespace LanvaRen.UEM.RulesEngine
{
    /// <summary>
    /// Represents a parser factory for Rules engine
    /// </summary>
    /// <typeparam name="T">Parser to be created</typeparam>
    public interface IRulesParserFactory<out T>
    {
        /// <summary>
        /// Create parser with the expressions supplied
        /// </summary>
        /// <param name="rules">Expressions</param>
        /// <returns>A parser for the supplied expressions</returns>
        T CreateParser(string rules);
    }
}
