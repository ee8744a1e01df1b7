/*
 * Default values for an OAuth authorization request; each new instance gets a fresh random GUID as
 * State unless the caller sets one.
 */
namespace EvviNo.Hub.Sdk.GreenBox.Models;
public class VidmOAuthSettings
{
    public string ApplicationProductId { get; set; } = "GreenBox-TemplateId";

    public string RedirectUri { get; set; } = "awgb://oauth2";

    public string ResponseType { get; set; } = "code";

    public string State { get; set; } = Guid.NewGuid().ToString();

    public string Type { get; set; } = "register";
}
