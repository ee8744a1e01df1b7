namespace VELVEREN.Win32.NativeEnrollment.Helper
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Bitlocker To Go Helper.
    /// </summary>
    public class BitlockerToGoHelper
    {
        /// <summary>
        /// Used in both checks: more than this many repeated groups or sequential runs fails the
        /// pin.
        /// </summary>
        private const int PinComplexityLimit = 2;

        private class InputPattern
        {
            public int RepeatedCount { get; set; }

            public int SequenceCount { get; set; }
        }

        /// <summary>
        /// Checks if the password has more than allowed group repeated and sequential are repeated.
        /// </summary>
        /// <param name="password">Password or pin need to check the condition.</param>
        /// <returns>
        /// true: If the password doesn't have more than allowed group repeated or sequential repeated
        /// characters.
        /// false: If the password has have more than allowed group repeated or sequential repeated
        /// characters.
        ///</returns>
        public static bool HasValidPattern(string password)
        {
            // A pin is valid only when neither check finds a pattern; an empty pin passes both.
            return !HasGroupRepeatedMoreThanLimit(password) && !HasSequentialRepeatedCharactersMoreThanLimit(password);
        }

        private static bool HasGroupRepeatedMoreThanLimit(string password)
        {
            int length = password.Length;
            var passwordSpan = password.AsSpan();

            // Checks all expected groups of the password.
            for (int i = 0; i < length; i++)
            {
                for (int j = i + 1; j < length; j++)
                {
                    // A group starts at i and ends just before the next occurrence of its first
                    // character.
                    if (passwordSpan[i] == passwordSpan[j])
                    {
                        // For "1212", i=0 and j=2 give the group "12".
                        var subStr = passwordSpan.Slice(i, j - i);
                        if (FoundRepeatingGroup(passwordSpan, subStr, j))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private static bool HasSequentialRepeatedCharactersMoreThanLimit(string password)
        {
            Dictionary<int, InputPattern> jumps = GetInputPattern(password);

            // Counts consecutive jump entries that continue a sequence; it resets to 1 when the
            // chain breaks.
            int sequentialRepeatedCount = 1;

            // Check the count of sequential and repeated pattern.
            for (int idx = 1; idx < jumps.Count; idx++)
            {
                // Consecutive groups must step the sequence count by one with compatible repeat
                // counts, as in "112233".
                if (jumps[idx].SequenceCount == jumps[idx - 1].SequenceCount + 1 &&
                    (jumps[idx].RepeatedCount == jumps[idx - 1].RepeatedCount ||
                    (sequentialRepeatedCount == 1 && jumps[idx - 1].RepeatedCount > jumps[idx].RepeatedCount) ||
                    (sequentialRepeatedCount == 2 && jumps[idx - 1].RepeatedCount < jumps[idx].RepeatedCount)))
                {
                    // Repeated and Sequential count increasing if the pattern exists else resetting to 1
                    if (++sequentialRepeatedCount > PinComplexityLimit)
                    {
                        // With the limit of 2 this is reached on the third linked group.
                        return true;
                    }

                    continue;
                }

                if (sequentialRepeatedCount != 1)
                {
                    sequentialRepeatedCount = 1;
                }
            }

            return false;
        }

        private static Dictionary<int, InputPattern> GetInputPattern(string password)
        {
            // Entry 0 stands for the first character, so every later jump has a predecessor.
            var jumps = new Dictionary<int, InputPattern>
            {
                { 0, new InputPattern { RepeatedCount = 0, SequenceCount = 0 } }
            };

            int rCount = 0;
            int sCount = 0;

            // Find the repeated, sequential patterns.
            for (int inputIndex = 1, jumpIndex = 0; inputIndex < password.Length; inputIndex++)
            {
                // For Repeated characters.
                if (password[inputIndex] == password[inputIndex - 1])
                {
                    // Equal neighbours stay in the current jump and only raise its repeat count,
                    // as "111" gives 2.
                    jumps[jumpIndex].RepeatedCount = ++rCount;
                }
                else
                {
                    jumps.Add(++jumpIndex, new InputPattern());
                    rCount = 0;

                    // For Asc Seq Count i.e 1,2,3,4
                    if (password[inputIndex] == password[inputIndex - 1] + 1)
                    {
                        // A negative count means a descending run was in progress, so an ascending
                        // run starts again from 0.
                        if (jumps[jumpIndex - 1].SequenceCount < 0)
                        {
                            jumps[jumpIndex - 1].SequenceCount = sCount = 0;
                        }

                        ++sCount;
                    }
                    else if (password[inputIndex] == password[inputIndex - 1] - 1)
                    {
                        // Desc Seq Count i.e 4,3,2,1
                        if (jumps[jumpIndex - 1].SequenceCount >= 0)
                        {
                            // int.MinValue tags a descending run, keeping its counts negative and
                            // apart from ascending ones.
                            jumps[jumpIndex - 1].SequenceCount = sCount = int.MinValue;
                        }

                        ++sCount;
                    }
                    else
                    {
                        // Any other step breaks the run, so the new jump's sequence count is 0.
                        sCount = 0;
                    }

                    jumps[jumpIndex].SequenceCount = sCount;
                }
            }

            return jumps;
        }

        private static bool FoundRepeatingGroup(ReadOnlySpan<char> password, ReadOnlySpan<char> subStr, int nextIndex)
        {
            // For repeated groups.
            for (int idx = 0; idx < PinComplexityLimit; idx++)
            {
                // The group must appear at exactly nextIndex, not just later, to count as a
                // repeat.
                var subStrIndex = password.Slice(nextIndex).IndexOf(subStr);
                nextIndex += subStr.Length;
                // Stops when the group is missing here or would run past the end.
                if (subStrIndex != 0 || nextIndex > password.Length)
                {
                    return false;
                }
            }

            // True means the group followed itself PinComplexityLimit more times, as "121212" for
            // "12".
            return true;
        }
    }
}
