/*
 * Keeps the console HMAC in an ITokenVault under one fixed key. GetHmacAsync reads it, and
 * SetHmacAsync overwrites it.
 */
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.Sdk.Security;

namespace EvviNo.Hub.Sdk.Console.Security
{
    public class ConsoleTokenVault : IConsoleTokenVault
    {
        public ConsoleTokenVault(ITokenVault tokenVault)
        {
            Validator.ValidateObject(tokenVault, nameof(tokenVault));
            TokenVault = tokenVault;
        }

        /// <summary>
        /// Because the key is constant, every instance sharing a vault reads and writes the same
        /// stored value.
        /// </summary>
        private string HmacKey
        {
            get
            {
                return "Console-HmacKey";
            }
        }

        private ITokenVault TokenVault { get; }

        public Task<string> GetHmacAsync()
        {
            return TokenVault.GetAsync(HmacKey);
        }

        public Task SetHmacAsync(string hmac)
        {
            return TokenVault.UpdateAsync(HmacKey, hmac);
        }
    }
}
