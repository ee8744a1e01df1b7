/*
 * Compiles a regular expression once, with a 250 ms match timeout, and tests strings against it.
 */
using System;
using System.Text.RegularExpressions;
using EnsureThat;

namespace LanvaRen.UEM.Primitives
{
    public class Pattern
    {
        private readonly Regex regex;

        public Pattern(string regex)
        {
            Ensure.That(regex, nameof(regex)).IsNotNull();

            try
            {
                this.regex = new Regex(regex, RegexOptions.Compiled, TimeSpan.FromMilliseconds(250));
            }
            catch (Exception exception)
            {
                throw new ArgumentException("Invalid Regex pattern", nameof(regex), exception);
            }
        }

        public bool Match(string value)
        {
            // Null or empty input returns false without running the regex, even for a pattern such
            // as ^$. IsMatch searches anywhere in the string unless the pattern is anchored.
            return !string.IsNullOrEmpty(value) && regex.IsMatch(value);
        }
    }
}
