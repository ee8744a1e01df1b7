/*
 * Camel-case tokens for the three device registration message types: QR code, email, text message.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants
{
    public static class RegisterDeviceMessageType
    {
        public const string QRCode = "qrCode";

        public const string Email = "email";

        public const string TextMessage = "textMessage";
    }
}
