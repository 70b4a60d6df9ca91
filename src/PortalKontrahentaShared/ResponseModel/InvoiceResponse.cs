/*
 * Wraps one invoice's document as PDF bytes.
 */
namespace PortalKontrahentaShared.ResponseModel
{
    public class InvoiceResponse
    {
        public byte[] InvoicePdfData { get; set; }
    }
}
