/*
 * Shared reply of the three password calls: a success flag and a message to display.
 */
namespace PortalKontrahentaShared.ResponseModel
{
    public class PasswordResetResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
