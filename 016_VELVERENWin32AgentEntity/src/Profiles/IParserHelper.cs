using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity.Profiles
{
    /// <summary>
    /// Helper for parsing profile payload.
    /// </summary>
    public interface IParserHelper
    {
        /// <summary>
        /// To send profile Settings.
        /// </summary>
        /// <param name="dictionary">profile setting dictionary.</param>
        /// <returns><see cref="BaseProfileEntity"/>Profile Entity.</returns>
        BaseProfileEntity ParseProfileEntity(string type, Dictionary<string, string> dictionary);

        /// <summary>
        /// Get Profile Entity.
        /// </summary>
        /// <param name="characteristic">Characteristic object.</param>
        /// <returns><see cref="BaseProfileEntity"/>Profile Entity.</returns>
        BaseProfileEntity ParseProfileEntity(Characteristic characteristic);

        /// <summary>
        /// Get profile entity.
        /// </summary>
        /// <param name="characteristic">Characteristic object.</param>
        /// <returns><see cref="BaseProfileEntity"/>Profile Entity.</returns>
        BaseProfileEntity GetProfileEntity(Characteristic characteristic);

        /// <summary>
        /// Get profile settings from serialized payload string.
        /// </summary>
        /// <param name="payload">payload string.</param>
        /// <returns>key value pair of profile payload dictionary.</returns>
        IDictionary<string, string> GetProfileSettings(string payload);

        /// <summary>
        /// To get provisioning Xml from profile payload.
        /// </summary>
        /// <param name="payloadEntity">profile payload entity.</param>
        /// <returns>processed/decoded data.</returns>
        string GetProvisioningXml(ProfilePayloadEntity payloadEntity);

        /// <summary>
        /// Get provisioning xml for the remove command.
        /// </summary>
        /// <param name="payloadEntity">profile payload entity.</param>
        /// <returns>Decoded string.</returns>
        string GetRemoveProvisioningXml(ProfilePayloadEntity payloadEntity);

        /// <summary>
        /// Get provisioning doc in the form of object from given xml string.
        /// </summary>
        /// <param name="completePayLoad">plain xml string.</param>
        /// <returns>object of <see cref="ProvisioningDoc"/>.</returns>
        ProvisioningDoc GetProvisioningDoc(string completePayLoad);
    }
}
