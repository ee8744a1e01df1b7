/*
 * Turns a dictionary of activation response parameters into typed fields. The dictionary
 * constructor does not fill its own properties. Instead it builds a second instance, fills that,
 * and stores it in IdmAuthActivationResponse, so callers must read the values from that property.
 */
using System.Collections.Generic;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class IdmOAuthActivationResponse
    {
        public string Code { get; set; }
        private string CodeKey => "code";

        public string ActivationCode { get; set; }
        private string ActivationCodeKey => "activation_code";

        internal string State { get; set; }
        private string StateKey => "state";

        internal string UserStore { get; set; }
        private string UserStoreKey => "userstore";

        public IdmOAuthActivationResponse IdmAuthActivationResponse { get; set; }

        public IdmOAuthActivationResponse()
        {
        }
        /// <summary>
        /// A key missing from the dictionary yields string.Empty, never null. For example, {code:
        /// a1, state: s9} gives Code a1, ActivationCode empty, State s9 and UserStore empty.
        /// </summary>
        public IdmOAuthActivationResponse(IReadOnlyDictionary<string, string> responseDictionary)
        {
            Validator.ValidateObject(responseDictionary, nameof(responseDictionary));

            IdmAuthActivationResponse = new IdmOAuthActivationResponse()
            {
                Code = responseDictionary.TryGetValue(CodeKey, out string code) ? code : string.Empty,
                ActivationCode = responseDictionary.TryGetValue(ActivationCodeKey, out string activationCode) ? activationCode : string.Empty,
                State = responseDictionary.TryGetValue(StateKey, out string state) ? state : string.Empty,
                UserStore = responseDictionary.TryGetValue(UserStoreKey, out string userStore) ? userStore : string.Empty,
            };
        }
    }
}
