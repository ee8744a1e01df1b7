/*
 * Holds the two upper-case profile assignment type strings, AUTO and OPTIONAL.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants
{
    public static class ProfileAssignmentType
    {
        public const string Auto = "AUTO";
        public const string Optional = "OPTIONAL";
    }
}
