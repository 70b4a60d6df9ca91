/*
 * The login page's modes: signing in, asking for a password reset, and validating a reset link.
 */
namespace PortalKontrahenta.Pages
{
    public enum LoginPageMode
    {
        Login,
        PasswordResetRequest,
        PasswordResetValidate
    }
}
