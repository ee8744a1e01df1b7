/*
 * Wrapper around a single integer Value, used as the type of PayloadResult.Id.
 */
namespace VELVEREN.Win32.BaselineGPO.Model
{
    public class IdValue
    {
        public int Value { get; set; }
    }
}
