namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// The registration QR code, as a data URI ("data:image/png;base64,...").
    /// </summary>
    public class QRCodeData
    {
        public string QRCodeImageUri { get; set; }
    }
}
