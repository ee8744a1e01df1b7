using System.Collections.Generic;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// The IDM OAuth Data Contract
    /// </summary>
    public class IdmOAuthActivationResponse
    {
        /// <summary>
        /// Gets or sets the response code.
        /// </summary>
        /// <value>The response code.</value>
        public string? Code { get; set; }

        /// <summary>
        /// Gets the code key.
        /// </summary>
        /// <value>The code key.</value>
        private string CodeKey => "code";

        /// <summary>
        /// Gets or sets the activation code.
        /// </summary> 
        /// <value>The activation code.</value>
        public string? ActivationCode { get; set; }

        /// <summary>
        /// Gets the activation code key.
        /// </summary>
        /// <value>The activation code key.</value>
        private string ActivationCodeKey => "activation_code";

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        internal string? State { get; set; }

        /// <summary>
        /// Gets the state key.
        /// </summary>
        /// <value>The state key.</value>
        private string StateKey => "state";

        /// <summary>
        /// Gets or sets the user store.
        /// </summary>
        /// <value>The user store.</value>
        internal string? UserStore { get; set; }

        /// <summary>
        /// Gets the user store key.
        /// </summary>
        /// <value>The user store key.</value>
        private string UserStoreKey => "userstore";

        /// <summary>
        /// Gets or sets the IDM authentication activation response.
        /// </summary>
        /// <value>The IDM authentication activation response.</value>
        public IdmOAuthActivationResponse? IdmAuthActivationResponse { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdmOAuthActivationResponse"/> class.
        /// </summary>
        public IdmOAuthActivationResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdmOAuthActivationResponse"/> class from a HTTP response.
        /// </summary>
        /// <param name="responseDictionary">The response dictionary.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public IdmOAuthActivationResponse(IReadOnlyDictionary<string, string> responseDictionary)
        {
            // Fails fast on a null dictionary, before any key lookup runs.
            Validator.ValidateObject(responseDictionary, nameof(responseDictionary));

            // The parsed values land on a nested instance, not on this one, so callers must read
            // IdmAuthActivationResponse; Code, ActivationCode, State and UserStore on the outer
            // object stay null. Each missing key becomes an empty string rather than null, so a
            // reply holding only "code" gives ActivationCode, State and UserStore all equal to "".
            // Extra keys in the dictionary are ignored, and lookups are exact, so a key spelled
            // "Code" would not match "code".
            this.IdmAuthActivationResponse = new IdmOAuthActivationResponse
            {
                Code = responseDictionary.TryGetValue(this.CodeKey, out var code) ? code : string.Empty,
                ActivationCode = responseDictionary.TryGetValue(this.ActivationCodeKey, out var activationCode) ? activationCode : string.Empty,
                State = responseDictionary.TryGetValue(this.StateKey, out var state) ? state : string.Empty,
                UserStore = responseDictionary.TryGetValue(this.UserStoreKey, out var userStore) ? userStore : string.Empty
            };
        }
    }
}
