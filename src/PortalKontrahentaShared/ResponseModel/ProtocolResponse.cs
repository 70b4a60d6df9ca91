/*
 * Wraps an order's protocol document as PDF bytes.
 */
namespace PortalKontrahentaShared.ResponseModel
{
    public class ProtocolResponse
    {
        public byte[] ProtocolPdfData { get; set; }
    }
}
