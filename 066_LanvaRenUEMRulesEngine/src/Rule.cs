/*
 * Pairs a key of any type with the rule expression text.
 */
namespace LanvaRen.UEM.RulesEngine
{
    public class Rule<TKey>
    {
        public TKey   Key        { get; set; }
        public string Expression { get; set; }
    }
}
