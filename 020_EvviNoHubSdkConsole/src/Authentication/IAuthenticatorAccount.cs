namespace EvviNo.Hub.Sdk.Console.Authentication
{
    /// <summary>
    /// Read-only view of the sign-in request sent to the console.
    /// </summary>
    public partial interface IAuthenticatorAccount
    {
    }
}
