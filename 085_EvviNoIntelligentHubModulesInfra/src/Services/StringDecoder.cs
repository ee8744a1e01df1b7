/*
 * Transforms a string one character at a time with a running counter seeded from a constant plus
 * the caller's seed; the two methods differ only in that starting constant.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    public static class StringDecoder
    {
        public static string DecodeWithFirstKey(string value, int seed)
        {
            char[] array = value.ToCharArray();
            int num = 1834468508 + seed + 60;
            for (int i = 0; i < array.Length; i++)
            {
                // Each character's low and high bytes are XORed with two successive counter values
                // and swapped, so the counter advances by two per character.
                array[i] = (char)((byte)((array[i] & 0xFF) ^ num++) << 8 | (byte)((array[i] >> 8) ^ num++));
            }

            return new string(array);
        }

        public static string DecodeWithSecondKey(string value, int seed)
        {
            char[] array = value.ToCharArray();
            int num = 54533921 + seed + 25;
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = (char)((byte)((array[i] & 0xFF) ^ num++) << 8 | (byte)((array[i] >> 8) ^ num++));
            }

            return new string(array);
        }
    }
}
