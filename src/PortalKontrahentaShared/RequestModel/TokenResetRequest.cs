/*
 * Token taken from a password reset link and sent back so a new password is set.
 */
namespace PortalKontrahentaShared.RequestModel
{
    public class TokenResetRequest
    {
        public string PasswordToken { get; set; }
    }
}
