/*
 * Validates a base64-wrapped JWT sent by a client when root of trust is enabled for the request's
 * resource type. The handler checks, in order, that the feature is enabled, that a token is
 * present, that it decodes from base64 and that the result parses as a JWT. It then fetches
 * signing keys through the JWKS config handler and validates the signature and lifetime. Each
 * expected failure is returned as an Ok message carrying a specific TokenValidStatus and error
 * text. Only unexpected exceptions produce an Error status.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Core.Model;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.Business.RootOfTrust;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.ClientApi.Handlers.RootOfTrust
{
    public class TokenPayloadValidator : RequestHandler<ValidateTokenPayload, ValidateTokenPayload>, IWin32Agent
    {
        private readonly IRootOfTrustHelper rootOfTrustHelper;
        private readonly IJwksConfigHandler jwksConfigHandler;
        private readonly ILogger<TokenPayloadValidator> logger;

        public TokenPayloadValidator(
            IRootOfTrustHelper rootOfTrustHelper,
            IJwksConfigHandler jwksConfigHandler,
            ILogger<TokenPayloadValidator> logger)
        {
            this.rootOfTrustHelper = rootOfTrustHelper;
            this.jwksConfigHandler = jwksConfigHandler;
            this.logger = logger;
        }

        #region Handler

        public override async Task<(MessageStatus, ValidateTokenPayload)> HandlerAsync(
            string messageId,
            ValidateTokenPayload request)
        {
            logger.LogInformation("Received Validate Token Payload Request, Id: {MessageId}", messageId);
            ValidateTokenPayload response = new ValidateTokenPayload();

            try
            {
                response.ResourceType = request.ResourceType;

                // The enabled check comes first, so when root of trust is off the token is never
                // inspected, even if it is missing or malformed.
                if (!await rootOfTrustHelper.IsRootOfTrustEnabledAsync(request.ResourceType).ConfigureAwait(false))
                {
                    response.TokenValidStatus = TokenValidStatus.RootOfTrustDisabled;
                    return (MessageStatus.Ok, response);
                }

                if (string.IsNullOrWhiteSpace(request.Token))
                {
                    response.TokenValidStatus = TokenValidStatus.Missing;
                    response.ErrorMessage = "Token is missing.";
                    return (MessageStatus.Ok, response);
                }

                // The client sends the compact JWT string encoded as base64. The token is trimmed
                // before decoding because Convert.FromBase64String rejects some surrounding
                // characters.
                if (!TryDecodeJwtFromBase64(request.Token.Trim(), out var jwtTokenString))
                {
                    logger.LogWarning("Token base64 decode failed, Id: {MessageId}", messageId);
                    response.TokenValidStatus = TokenValidStatus.InvalidFormat;
                    response.ErrorMessage = "Token is not valid base64 or UTF-8.";
                    return (MessageStatus.Ok, response);
                }

                var tokenHandler = new JwtSecurityTokenHandler();
                // CanReadToken only checks that the decoded text has a JWT shape; signature and
                // expiry are checked later.
                if (!tokenHandler.CanReadToken(jwtTokenString))
                {
                    response.TokenValidStatus = TokenValidStatus.InvalidFormat;
                    response.ErrorMessage = "Decoded payload is not a JWT.";
                    return (MessageStatus.Ok, response);
                }

                // Keys are fetched only after the token has passed the format checks, so malformed
                // input triggers no key fetch. An empty key set gives KeysFetchFailed rather than
                // an attempt to validate against no keys.
                var issuerSigningKeys = await jwksConfigHandler.FetchAndCacheSigningKeysAsync().ConfigureAwait(false);
                if (issuerSigningKeys.Count == 0)
                {
                    response.TokenValidStatus = TokenValidStatus.KeysFetchFailed;
                    response.ErrorMessage = "No security keys fetched.";
                    return (MessageStatus.Ok, response);
                }

                try
                {
                    // Only the signature, against the fetched keys, and the lifetime are enforced;
                    // issuer and audience are accepted as-is. With a two-minute skew, a token
                    // whose exp is 10:00 still validates at 10:01:59.
                    var validationParameters = new TokenValidationParameters
                    {
                        ValidateIssuerSigningKey = true,
                        IssuerSigningKeys = issuerSigningKeys,
                        ValidateLifetime = true,
                        ValidateIssuer = false,
                        ValidateAudience = false,
                        ClockSkew = TimeSpan.FromMinutes(2)
                    };

                    var principal = tokenHandler.ValidateToken(jwtTokenString, validationParameters, out _);
                    response.TokenValidStatus = TokenValidStatus.Valid;
                    // Claims are copied by type through the indexer, so when several claims share
                    // a type the last one enumerated wins.
                    foreach (var claim in principal.Claims)
                    {
                        response.ClaimInfo[claim.Type] = claim.Value ?? string.Empty;
                    }
                }
                catch (SecurityTokenExpiredException ex)
                {
                    logger.LogWarning(ex, "Token expired, Id: {MessageId}", messageId);
                    response.TokenValidStatus = TokenValidStatus.Expired;
                    response.ErrorMessage = ex.Message;
                }
                catch (SecurityTokenSignatureKeyNotFoundException ex)
                {
                    logger.LogWarning(ex, "Token signing key not found in JWKS, Id: {MessageId}", messageId);
                    response.TokenValidStatus = TokenValidStatus.SignatureInvalid;
                    response.ErrorMessage = ex.Message;
                }
                catch (SecurityTokenInvalidSignatureException ex)
                {
                    logger.LogWarning(ex, "Token signature invalid, Id: {MessageId}", messageId);
                    response.TokenValidStatus = TokenValidStatus.SignatureInvalid;
                    response.ErrorMessage = ex.Message;
                }
                catch (SecurityTokenException ex)
                {
                    logger.LogWarning(ex, "Token validation failed, Id: {MessageId}", messageId);
                    response.TokenValidStatus = TokenValidStatus.SignatureInvalid;
                    response.ErrorMessage = ex.Message;
                }

                logger.LogInformation(
                    "Populated Validate Token Payload Response, Id: {MessageId}, Status: {Status}",
                    messageId,
                    response.TokenValidStatus);
                return (MessageStatus.Ok, response);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to Populate Validate Token Payload, Id: {MessageId}", messageId);
                return (MessageStatus.Error, response);
            }
        }

        #endregion

        #region Private Api
        /// <summary>
        /// Encoding.UTF8 puts replacement characters in place of invalid byte sequences rather than
        /// throwing, so only a base64 FormatException makes this return false. Bad text is then
        /// rejected by CanReadToken.
        /// </summary>
        private static bool TryDecodeJwtFromBase64(string tokenBase64, out string jwtTokenString)
        {
            try
            {
                byte[] tokenBytes = Convert.FromBase64String(tokenBase64);
                jwtTokenString = Encoding.UTF8.GetString(tokenBytes).Trim();
                return true;
            }
            catch (FormatException)
            {
                jwtTokenString = string.Empty;
                return false;
            }
        }

        #endregion
    }
}
