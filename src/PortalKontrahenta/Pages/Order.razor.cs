/*
 * Shows one order's details on an authorized page, reading the order id from the route. The user
 * can download the order's protocol and invoice PDFs through a JavaScript "saveAsFile" call.
 * Details load once after the first render, and the invoice permission is read from the user's
 * "Perm1" claim whenever parameters are set. The load and download methods hold their progress in
 * flags and error texts and call StateHasChanged after changing them, so the page reflects each
 * step.
 */
#nullable disable

using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.JSInterop;
using PortalKontrahenta.ApiService;
using PortalKontrahenta.Authentication;
using PortalKontrahenta.Shared;
using PortalKontrahentaShared.RequestModel;
using PortalKontrahentaShared.ResponseModel;

namespace PortalKontrahenta.Pages
{
    [Authorize]
    [Route("/orders/{OrderId}")]
    public partial class Order : ComponentBase
    {
        [Parameter]
        public string OrderId { get; set; }
        [Inject]
        private IApiService API { get; set; }
        [Inject]
        public ICursorManager CursorManager { get; set; }
        /// <summary>
        /// Starts true so the page counts as loading until the first-render fetch finishes.
        /// </summary>
        private bool DataLoading { get; set; } = true;
        private string LoadErrorText { get; set; } = string.Empty;
        private string ErrorText { get; set; } = string.Empty;
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Inject]
        private AuthenticationStateProvider AuthProvider { get; set; }

        protected OrderDetailsResponse OrderDetails { get; set; }
        private bool HasInvoicesPerm { get; set; }
        private bool ProtocolDataLoading { get; set; }
        private bool InvoiceDataLoading { get; set; }

        /// <summary>
        /// Fetches details only on the first render. A non-numeric OrderId such as "abc" sets the
        /// invalid-id text without calling the API, and a null response sets the fetch-failed text.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                try
                {

                    if (long.TryParse(OrderId, out var _orderId))
                    {
                        OrderDetails = await API.GetOrderDetails(_orderId);
                        if (OrderDetails == null)
                            LoadErrorText = "Nie udało się pobrać szczegółów zlecenia";
                    }
                    else
                        LoadErrorText = "Niepoprawny identyfikator zlecenia";
                }
                catch (Exception ex)
                {
                    // Any exception becomes a "TypeName: message" load error instead of
                    // propagating out of the render callback.
                    LoadErrorText = ex.GetType().ToString() + ": " + ex.Message;
                }
                finally
                {
                    DataLoading = false;
                    // Changes made in OnAfterRenderAsync do not trigger a re-render on their own,
                    // so this call is needed to show the loaded details or the error.
                    StateHasChanged();
                }


            }
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Downloads the current order's protocol as protocol_{OrderId}.pdf. An id that fails to
        /// parse sets ErrorText and returns before any flag or cursor change. API exceptions are
        /// not caught here, but the finally block still clears ProtocolDataLoading.
        /// </summary>
        private async Task GetProtocol()
        {
            if (long.TryParse(OrderId, out var _orderId) == false)
            {
                ErrorText = "Nie można pobrać protokołu, nieprawidłowy numer zlecenia";
                return;
            }
            try
            {
                ProtocolDataLoading = true;
                // Re-renders at once so the loading state is visible while the request runs.
                StateHasChanged();

                CursorManager.SetCursor(CursorType.Progress, 15000);

                var result = await API.GetProtocol(_orderId);


                if (result.ProtocolPdfData != null)
                {
                    await JSRuntime.InvokeVoidAsync("saveAsFile", $"protocol_{OrderId}.pdf", result.ProtocolPdfData);
                }
                else
                {
                    ErrorText = "Nie udało się pobrać protokołu tego zlecenia.";
                }
                // The cursor is reset only when the request and the save finish without throwing.
                CursorManager.SetCursor(CursorType.Unset);
            }
            finally
            {
                ProtocolDataLoading = false;
                StateHasChanged();
            }

        }

        protected override async Task OnParametersSetAsync()
        {
            // checking if user should view monetary data
            var authState = await AuthProvider.GetAuthenticationStateAsync();
            // Each link in the chain is null-checked because the user or identity may be absent.
            // For an unauthenticated user HasInvoicesPerm keeps its previous value.
            if (authState != null && authState.User != null && authState.User.Identity != null && authState.User.Identity.IsAuthenticated)
            {
                var claim = authState.User.Claims.FirstOrDefault(c => c.Type == "Perm1");
                // Only the exact claim value "1" grants the permission. A missing claim yields
                // null, which compares false.
                HasInvoicesPerm = claim?.Value == "1";
            }

            await base.OnParametersSetAsync();

        }

        /// <summary>
        /// Follows the same flow as GetProtocol, but uses the invoice entry's InvoiceId and saves
        /// as faktura_{InvoiceNumber}.pdf. It has no id parse step because the entry supplies the
        /// id directly.
        /// </summary>
        private async Task GetInvoice(OrderDetailsInvoiceEntry invoice)
        {
            try
            {
                InvoiceDataLoading = true;
                StateHasChanged();

                CursorManager.SetCursor(CursorType.Progress, 15000);

                var result = await API.GetInvoice(invoice.InvoiceId);


                if (result.InvoicePdfData != null)
                {
                    await JSRuntime.InvokeVoidAsync("saveAsFile", $"faktura_{invoice.InvoiceNumber}.pdf", result.InvoicePdfData);
                }
                else
                {
                    ErrorText = "Nie udało się pobrać faktury";
                }
                CursorManager.SetCursor(CursorType.Unset);
            }
            finally
            {
                InvoiceDataLoading = false;
                StateHasChanged();
            }


        }
    }
}
