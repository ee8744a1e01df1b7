/*
 * Possible user states, with Unknown as the default zero value.
 */
namespace Core.Model
{
    public enum UserState
    {
        Unknown,
        Active,
        Inactive,
        LoggedIn,
        Enrolled
    }
}
