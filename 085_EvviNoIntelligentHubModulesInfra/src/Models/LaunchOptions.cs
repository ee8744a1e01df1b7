/*
 * A mutable bag of launch settings with no logic: the strings and FallbackUri start null, and
 * every flag starts false until a caller sets it.
 */
using System;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    public class LaunchOptions
    {
        public string ContentType
        {
            get; set;
        }
        public bool DisplayApplicationPicker
        {
            get; set;
        }
        /// <summary>
        /// Nothing here checks this value, so readers must handle a null FallbackUri.
        /// </summary>
        public Uri FallbackUri
        {
            get; set;
        }
        public bool IgnoreAppUriHandlers
        {
            get; set;
        }
        public bool LimitPickerToCurrentAppAndAppUriHandlers
        {
            get; set;
        }
        public string PreferredApplicationDisplayName
        {
            get; set;
        }
        public string PreferredApplicationPackageFamilyName
        {
            get; set;
        }
        public string TargetApplicationPackageFamilyName
        {
            get; set;
        }
        public bool TreatAsUntrusted
        {
            get; set;
        }
    }
}
