/*
 * Reply to a contact message, telling only whether sending it succeeded.
 */
namespace PortalKontrahentaShared.ResponseModel
{
    public class SendContactMessageResponse
    {
        public bool Success { get; set; }
    }
}
