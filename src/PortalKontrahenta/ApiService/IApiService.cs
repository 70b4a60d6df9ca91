/*
 * Declares the client's calls to the portal server: sign-in, three password operations, lookups of
 * orders, invoices and service objects, and sending a contact message. Only the three list calls
 * take a cancellation token. The per-item calls take just an identifier.
 */
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using PortalKontrahentaShared.RequestModel;
using PortalKontrahentaShared.ResponseModel;

namespace PortalKontrahenta.ApiService
{
    public interface IApiService
    {
        Task<AuthorizeResponse> AuthenticateUser(AuthorizeRequest request);
        /// <summary>
        /// AuthStateProvider passes a bearer header here whenever it builds a signed-in state, so
        /// requests made afterwards carry it.
        /// </summary>
        void SetDefaultAuthorizationHeaders(AuthenticationHeaderValue header);
        Task<PasswordResetResponse> ResetPassword(PasswordResetRequest request);
        Task<PasswordResetResponse> TokenResetPassword(TokenResetRequest request);
        Task<PasswordResetResponse> ChangePassword(ChangePasswordRequest request);
        Task<OrderListResponse> GetOrderList(CancellationToken token);
        Task<OrderDetailsResponse> GetOrderDetails(long orderId);
        Task<ProtocolResponse> GetProtocol(long orderId);
        Task<InvoiceListResponse> GetInvoices(CancellationToken token);
        Task<InvoiceResponse> GetInvoice(long invoiceId);
        Task<ServiceObjectListResponse> GetServiceObjects(CancellationToken token);
        Task<EKESResponse> GetEKES(long objectId);
        Task<SendContactMessageResponse> SendContactMessage(SendContactMessageRequest request);
    }
}
