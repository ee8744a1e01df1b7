/*
 * Reorders a string of at least eight characters by cutting it into eight equal blocks and
 * emitting them in a fixed permutation, and reverses this with the inverse permutation. Characters
 * left over after the eight blocks go at the front of the scrambled text and move back to the end
 * on unscrambling. Both public methods share one private routine, and a flag switches it between
 * the two directions.
 */
using System;
using System.Text;

namespace VELVEREN.Win32.Utilities.UDID
{
    /// <summary>
    /// StringScrambler
    /// </summary>
    public class StringScrambler
    {
        private static readonly int[] ScramblingSequence = new[] { 4, 1, 3, 7, 5, 2, 6, 0 };
        /// <summary>
        /// Inverse of ScramblingSequence: output block j comes from the scrambled position p where
        /// ScramblingSequence[p] equals j, so changing one array means recomputing the other.
        /// </summary>
        private static readonly int[] UnscramblingSequence = new[] { 7, 1, 5, 2, 0, 4, 6, 3 };

        /// <summary>
        /// Gets the scrambled string
        /// </summary>
        /// <param name="originalValue">Original string</param>
        /// <returns>Scrambled string</returns>
        public static string GetScrambledString(string originalValue)
        {
            return Scramble(originalValue, ScramblingSequence);
        }

        /// <summary>
        /// Gets the unscrambled string
        /// </summary>
        /// <param name="scrambledString">Scrambled string</param>
        /// <returns>original string</returns>
        public static string GetOriginalString(string scrambledString)
        {
            return Scramble(scrambledString, UnscramblingSequence, false);
        }

        private static string Scramble(string data, int[] sequence, bool scramble = true)
        {
            try
            {
                var buffer = data.AsSpan();
                int span = buffer.Length;
                int seqSize = sequence.Length;

                if (span == 0) return string.Empty;
                // A string shorter than the sequence cannot form eight blocks. This
                // ArgumentException passes through the catch below to the caller, while any other
                // failure returns the input unchanged.
                if (span < seqSize) throw new ArgumentException($"Length of the string is less than {seqSize}");

                int groupsCount = span / seqSize;
                int groupRem = span % seqSize;
                ReadOnlySpan<char> remData = default;
                var scrambledBuffer = new StringBuilder();

                if (groupRem != 0)
                {
                    if (scramble)
                    {
                        // Trace of "ABCDEFGHIJ": the block size is 1 and the leftover "IJ" goes
                        // first, then blocks 4,1,3,7,5,2,6,0 give "IJEBDHFCGA". Unscrambling takes
                        // "IJ" off the front, rebuilds "ABCDEFGH" and appends "IJ" again.
                        scrambledBuffer.Append(buffer.Slice(span - groupRem, groupRem).ToString());
                        buffer = buffer.Slice(0, span - groupRem);
                    }
                    else
                    {
                        remData = buffer.Slice(0, groupRem);
                        buffer = buffer.Slice(groupRem, span - groupRem);
                    }
                }

                for (var i = 0; i < seqSize; i++)
                {
                    scrambledBuffer.Append(buffer.Slice(sequence[i] * groupsCount, groupsCount).ToString());
                }

                if (!scramble && remData.Length > 0)
                {
                    scrambledBuffer.Append(remData.ToString());
                }

                return scrambledBuffer.ToString();
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (Exception)
            {
                return data;

            }
        }
    }
}
