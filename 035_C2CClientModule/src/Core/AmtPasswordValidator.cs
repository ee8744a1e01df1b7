/*
 * Checks an AMT password against length and character rules and returns a success flag with a
 * message, logging each failure at error level. The checks run in a fixed order: empty input, byte
 * length, printable range per character, then the excluded characters. The first check that fails
 * decides the message. The private helper writes the failure text into a shared field, and the
 * public method then returns that field.
 */
using C2CClientModule.Interfaces;
using Intel.Ccs.Client.Abstractions;
using System;
using System.Text;

namespace C2CClientModule.Core
{
    internal class AmtPasswordValidator : IAmtPasswordValidator
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Holds the last result message and is overwritten on every call, so it never carries text
        /// from an earlier call into the returned tuple.
        /// </summary>
        private string _amtPasswordReturnMessage = string.Empty;

        public AmtPasswordValidator(ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public (bool, string) IsValidAmtPassword(string amtPwd, string possibleFailMessage)
        {
            // This only turns a null prefix into an empty one, so the failure text then begins
            // with a space.
            if (string.IsNullOrEmpty(possibleFailMessage))
            {
                possibleFailMessage = string.Empty;
            }

            // An empty password gets its own fixed message, which ignores possibleFailMessage.
            if (string.IsNullOrEmpty(amtPwd))
            {
                _amtPasswordReturnMessage = $"Failed to deactivate device in admin control mode.. AMT password is empty.";
                _logger.LogMessage(LogLevel.Error, _amtPasswordReturnMessage, nameof(IsValidAmtPassword));
                return (false, _amtPasswordReturnMessage);
            }

            // The length is counted in ASCII bytes, so "abc12345" (8 bytes) passes and a
            // 33-character string fails.
            byte[] tempPwd = Encoding.ASCII.GetBytes(amtPwd);
            if(tempPwd.Length < 8 || tempPwd.Length > 32)
            {
                SetInvalidPasswordError(possibleFailMessage);
                return (false, _amtPasswordReturnMessage);
            }

            // Each character must be printable 7-bit ASCII, so a tab (9) or 'é' (233) fails here
            // even if the length check passed.
            foreach (char c in amtPwd)
            {
                if (c < 32 || c > 126)
                {
                    SetInvalidPasswordError(possibleFailMessage);
                    return (false, _amtPasswordReturnMessage);
                }
            }

            // ":" "," and """ not allowed
            char[] excludedChars = new[] { ':', ',', '"' };
            if (amtPwd.IndexOfAny(excludedChars) >= 0)
            {
                SetInvalidPasswordError(possibleFailMessage);
                return (false, _amtPasswordReturnMessage);
            }

            // Clears any failure text left in the field by an earlier call.
            _amtPasswordReturnMessage = string.Empty;
            return (true, _amtPasswordReturnMessage);
        }

        /// <summary>
        /// Puts the caller's context in front of the fixed rule description and logs the result.
        /// </summary>
        private void SetInvalidPasswordError(String failMessage)
        {
            _amtPasswordReturnMessage = $"{failMessage} Invalid amt_password value. Must contain 7-bit ASCII characters in the range of 32-126, excluding ‘:’, ‘,’ and ‘”’ characters. " +
                "Minimum length is 8 and maximum length 32.";
            _logger.LogMessage(LogLevel.Error, _amtPasswordReturnMessage, nameof(SetInvalidPasswordError));
        }
    }
}
