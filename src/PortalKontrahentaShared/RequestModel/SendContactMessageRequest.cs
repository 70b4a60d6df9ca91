/*
 * The body that SendContactMessage posts to api/contact. The message type is nullable, so a
 * request may leave the category unset.
 */
namespace PortalKontrahentaShared.RequestModel
{
    public enum PortalKontrahentaMessageType
    {
        Zamówienie_usługi,
        Reklamacja,
        Faktury_i_płatności,
        Pytanie_ogólne,
        Inne
    }

    public class SendContactMessageRequest
    {
        public PortalKontrahentaMessageType? MessageType { get; set; }
        public string MessageTitle { get; set; }
        public string MessageContents { get; set; }
    }
}
