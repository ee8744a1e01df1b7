/*
 * Passes reads and writes straight to an ITokenVault, using whatever key the caller gives. It adds
 * no prefix and no caching.
 */
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.Sdk.Security;

namespace EvviNo.Hub.Sdk.Console.Security
{
    public class SecurityInstrumentsTokenVault : ISecurityInstrumentsTokenVault
    {
        public SecurityInstrumentsTokenVault(ITokenVault tokenVault)
        {
            Validator.ValidateObject(tokenVault, nameof(tokenVault));
            TokenVault = tokenVault;
        }

        private ITokenVault TokenVault { get; }

        public Task<string> GetSecurityInstrumentsAsync(string key)
        {
            return TokenVault.GetAsync(key);
        }

        /// <summary>
        /// Delegates to UpdateAsync, so setting an existing key replaces its value.
        /// </summary>
        public Task SetSecurityInstrumentsAsync(string key,string value)
        {
            return TokenVault.UpdateAsync(key, value);
        }
    }
}
