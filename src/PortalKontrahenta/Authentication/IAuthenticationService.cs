/*
 * Contract for signing in with a login and password, which yields an AuthorizeResponse, and for
 * signing out.
 */
using System.Threading.Tasks;
using PortalKontrahentaShared.RequestModel;
using PortalKontrahentaShared.ResponseModel;

namespace PortalKontrahenta.Authentication
{
    public interface IAuthenticationService
    {
        Task<AuthorizeResponse> Login(AuthorizeRequest user);
        Task Logout();
    }
}
