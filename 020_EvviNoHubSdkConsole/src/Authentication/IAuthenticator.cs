/*
 * Declares asynchronous account authentication by credentials or by token; both take an account,
 * accept an optional cancellation token and return a validation response.
 */
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.Console.Authentication;

public interface IAuthenticator
{
    Task<IAuthenticatorValidationResponse> AuthenticateAccountAsync(
            IAuthenticatorAccount awAuthenticationAccount, CancellationToken token = default);

    Task<IAuthenticatorValidationResponse> AuthenticateAccountByTokenAsync(
            IAuthenticatorAccount awAuthenticatorAccount, CancellationToken token = default);
}
