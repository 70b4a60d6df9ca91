/*
 * Answer for a service object's EKES document: PDF bytes, with a text message.
 */
namespace PortalKontrahentaShared.ResponseModel
{
    public class EKESResponse
    {
        public string Message { get; set; }
        public byte[] EKESPdfData { get; set; }
    }
}
