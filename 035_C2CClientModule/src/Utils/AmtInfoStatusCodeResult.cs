/*
 * Carries one settable integer status code.
 */
namespace C2CClientModule.Utils
{
    internal class AmtInfoStatusCodeResult
    {
        public int StatusCode { get; set; }
    }
}
