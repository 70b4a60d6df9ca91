/*
 * Reply to AuthenticateUser, carrying the bearer token used for later calls.
 */
namespace PortalKontrahentaShared.ResponseModel
{
    public class AuthorizeResponse
    {
        public string BearerToken { get; set; }
    }
}
