namespace LanvaRen.UEM.Primitives
{
    public interface IMatchOperators
    {
        ///  <summary>
        /// Checks if the given format matches with the pattern 
        ///  </summary>
        ///  <param name="pattern">the regex pattern</param>
        ///  <returns>true if matches else false</returns>
        ///  <example>169.254.0.* or (172|192).168.0.*</example>
        ///  <example> \d{2}:\d{2}:\d{2} </example>
        ///  <example> ^\s*(true|yes)\s*$</example>
        ///  <example>^(?:[0-9a-f]{2}:){5}[0-9a-f]{2}$</example>
        bool Like(Pattern pattern);


        /// <summary>
        /// Checks if the given format not matches the pattern
        /// </summary>
        /// <param name="pattern">the regex pattern</param>
        /// <returns>true if not matches else false</returns>
        bool NotLike(Pattern pattern);
    }
}
