/*
 * Body of a signed-in user's password change: the current password and the new one.
 */
namespace PortalKontrahentaShared.RequestModel
{
    public class ChangePasswordRequest
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }
}
