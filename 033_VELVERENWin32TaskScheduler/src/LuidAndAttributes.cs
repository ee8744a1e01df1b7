/*
 * Pairs a 64-bit Luid value with a 32-bit attributes field.
 */
namespace VELVEREN.Win32.TaskScheduler
{
    internal struct LuidAndAttributes
    {
        public long Luid;
        public int Attributes;
    }
}
