/*
 * String constants naming application type codes. Most values are upper-case and match their
 * member name. Script is mixed-case and Workflow's value is plural, so exact string comparisons
 * must use these spellings.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants
{
    public static class AppTypes
    {
        public const string Native = "NATIVE";
        public const string Website = "WEB";
        public const string AnyApp = "ANYAPP";
        public const string Okta = "OKTA";
        public const string Virtual = "VIRTUAL";
        public const string ThinApp = "THINAPP";
        public const string MdmWeb = "MDMWEB";
        public const string Internal = "INTERNAL";
        public const string Public = "PUBLIC";
        /// <summary>
        /// The value WORKFLOWS is plural, unlike the member name.
        /// </summary>
        public const string Workflow = "WORKFLOWS";
        public const string Apps = "APPS";
        /// <summary>
        /// This is the only mixed-case value here, so upper-casing the input before an ordinal
        /// comparison would never match it.
        /// </summary>
        public const string Script = "Scripts";
        public const string ThinAppPackage = "THINAPPPACKAGE";
        public const string Application = "APPLICATION";
        public const string AppVolumes = "APPVOLUMES";
        public const string Local = "LOCAL";
    }
}
