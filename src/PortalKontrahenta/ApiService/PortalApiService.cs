/*
 * Maps each API operation onto a relative URI on one injected HttpClient. Queries go through Get,
 * and commands go through Post with the request as a JSON body. Both hand the response to Read,
 * which deserializes the body only on a success status and otherwise gives null, so callers must
 * treat null as a refused call. The authorization header set through
 * SetDefaultAuthorizationHeaders is a default header of the client, so it stays on every later
 * call until it is replaced.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using PortalKontrahentaShared.RequestModel;
using PortalKontrahentaShared.ResponseModel;

namespace PortalKontrahenta.ApiService
{
    /// <summary>
    /// Calls the portal server's API; a refused or failed call gives null
    /// </summary>
    public class PortalApiService : IApiService
    {
        /// <summary>
        /// The relative URIs below resolve against this client's BaseAddress.
        /// </summary>
        private readonly HttpClient httpClient;

        public PortalApiService(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public void SetDefaultAuthorizationHeaders(AuthenticationHeaderValue header)
        {
            // Setting a default header changes every later request on this client; assigning null
            // removes it.
            httpClient.DefaultRequestHeaders.Authorization = header;
        }

        public Task<AuthorizeResponse> AuthenticateUser(AuthorizeRequest request) => Post<AuthorizeResponse>("api/authenticate", request);

        public Task<PasswordResetResponse> ResetPassword(PasswordResetRequest request) => Post<PasswordResetResponse>("api/resetpassword", request);

        public Task<PasswordResetResponse> TokenResetPassword(TokenResetRequest request) => Post<PasswordResetResponse>("api/tokenresetpassword", request);

        public Task<PasswordResetResponse> ChangePassword(ChangePasswordRequest request) => Post<PasswordResetResponse>("api/changepassword", request);

        public Task<OrderListResponse> GetOrderList(CancellationToken token) => Get<OrderListResponse>("api/orders", token);

        /// <summary>
        /// The id goes into the path as a number, for example 42 gives api/orders/42. Calls built
        /// this way cannot be cancelled.
        /// </summary>
        public Task<OrderDetailsResponse> GetOrderDetails(long orderId) => Get<OrderDetailsResponse>($"api/orders/{orderId}");

        public Task<ProtocolResponse> GetProtocol(long orderId) => Get<ProtocolResponse>($"api/orders/{orderId}/protocol");

        public Task<InvoiceListResponse> GetInvoices(CancellationToken token) => Get<InvoiceListResponse>("api/invoices", token);

        public Task<InvoiceResponse> GetInvoice(long invoiceId) => Get<InvoiceResponse>($"api/invoices/{invoiceId}");

        public Task<ServiceObjectListResponse> GetServiceObjects(CancellationToken token) => Get<ServiceObjectListResponse>("api/serviceobjects", token);

        public Task<EKESResponse> GetEKES(long objectId) => Get<EKESResponse>($"api/serviceobjects/{objectId}/ekes");

        public Task<SendContactMessageResponse> SendContactMessage(SendContactMessageRequest request) => Post<SendContactMessageResponse>("api/contact", request);

        private async Task<T> Get<T>(string uri, CancellationToken token = default) where T : class
        {
            // The same token cancels both sending the request and reading its body.
            return await Read<T>(await httpClient.GetAsync(uri, token), token);
        }

        private async Task<T> Post<T>(string uri, object request) where T : class
        {
            // PostAsJsonAsync serializes the request with System.Text.Json web defaults. No token
            // is passed, so the post and the read always run to completion.
            return await Read<T>(await httpClient.PostAsJsonAsync(uri, request), default);
        }

        private static async Task<T> Read<T>(HttpResponseMessage response, CancellationToken token) where T : class
        {
            // A status such as 401 or 500 yields null without the body being read. A success body
            // that is not valid JSON for T throws instead of giving null.
            return response.IsSuccessStatusCode ? await response.Content.ReadFromJsonAsync<T>(token) : null;
        }
    }
}
