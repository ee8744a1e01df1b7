/*
 * Walks a string one character at a time like a standard char enumerator, and adds lookahead,
 * peeking at any position, multi-character takes and jumps. The position is an index that starts
 * at -1 (before the first character) plus a cached current character. MoveNext, Move and Take
 * advance the index, while the Peek methods read without moving it. Past the end the index is
 * pinned at the string length, IsEndOfString turns true and Current yields '\0'. A clone copies
 * the position and then advances independently of the original.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// This is an extended version of the CharEnumerator type that allows for peeking ahead of the current element.
    /// </summary>
    public sealed class CharEnumerator : ICloneable, IEnumerator<char>
    {
        private string characters;
        private int index;
        private char currentElement;

        internal CharEnumerator(string characters)
        {
            // A null input is treated as an empty string, so the length checks below work on it.
            this.characters = characters ?? string.Empty;
            // -1 means "before the first character"; Current and Take react to it by calling
            // MoveNext themselves.
            index = -1;
        }

        public int Index => index;
        public bool IsEndOfString => index >= characters.Length;

        object IEnumerator.Current => Current;
        public char Current
        {
            get
            {
                // Reading Current on a fresh or reset enumerator advances it, so for "ab" the
                // first read returns 'a' and leaves the index at 0.
                if (index == -1)
                    MoveNext();
                // For an empty string MoveNext pins the index at 0, which equals the length, so
                // '\0' comes back instead of a stale character.
                if (index >= characters.Length)
                    return '\0';
                return currentElement;
            }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public bool MoveNext()
        {
            // Advances only while a next character exists; for "ab" at index 1 it returns false
            // and sets the index to 2.
            if (index < characters.Length - 1)
            {
                index++;
                currentElement = characters[index];
                return true;
            }
            else
            {
                index = characters.Length;
            }
            return false;
        }

        public void Reset()
        {
            currentElement = '\0';
            index = -1;
        }

        public void Dispose()
        {
            if (characters != null)
            {
                index = characters.Length;
            }
            characters = null;
        }
        /// <summary>
        /// The parameter hides the field, so this checks the given position against the string, not
        /// the enumerator's own index.
        /// </summary>
        public bool IsIndexValid(int index)
        {
            return index >= 0 && index < characters.Length;
        }

        public bool PeekNext(out char ch)
        {
            // At index -1 this yields the first character, because index + 1 is 0.
            if (index < characters.Length - 1)
            {
                ch = characters[index + 1];
                return true;
            }
            ch = '\0';
            return false;
        }

        public char PeekNext()
        {
            PeekNext(out char c);
            return c;
        }

        /// <summary>
        /// The position is absolute and does not depend on the current index.
        /// </summary>
        public bool PeekAt(int index, out char ch)
        {
            if (index >= 0 && index < characters.Length)
            {
                ch = characters[index];
                return true;
            }
            ch = '\0';
            return false;
        }

        public char PeekAt(int index)
        {
            PeekAt(index, out char c);
            return c;
        }

        /// <summary>
        /// True only when exactly count characters were returned; a shorter tail near the end gives
        /// false.
        /// </summary>
        public bool Take(int count, out string chars)
        {
            chars = Take(count);
            return chars.Length == count;
        }

        public string Take(int count)
        {
            if (index == -1)
                MoveNext();
            if (IsEndOfString)
            {
                return string.Empty;
            }

            try
            {
                // For "hello" at index 1, Take(3) gives "ell" since 1 < 2, while Take(4) fails the
                // test and returns the tail "ello".
                if (index < characters.Length - count)
                {
                    return characters.Substring(index, count);
                }

                return characters.Substring(index);
            }
            finally
            {
                // Runs after the substring is built, so the position moves past the taken
                // characters; for "hello" at index 1, Take(3) leaves the index on 'o'.
                Move(count);
            }
        }

        public bool Move(int count)
        {
            // The target index + count must stay at or below the last position, otherwise the
            // index is pinned at the end.
            if (index < characters.Length - count)
            {
                index += count;
                currentElement = characters[index];
                return true;
            }

            index = characters.Length;
            return false;
        }

        /// <summary>
        /// Returns the whole string, not just the part still ahead.
        /// </summary>
        public override string ToString() => characters;
    }
}
