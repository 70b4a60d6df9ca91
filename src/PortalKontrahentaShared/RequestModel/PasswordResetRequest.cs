/*
 * Login for which the server is asked to mail a password reset link.
 */
namespace PortalKontrahentaShared.RequestModel
{
    public class PasswordResetRequest
    {
        public string Username { get; set; }
    }
}
