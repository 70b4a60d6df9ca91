/*
 * Shows the current user's invoices in a DevExpress DxDataGrid and lets them download each one as
 * a PDF. The grid pulls its rows through LoadDataAsync, which calls the API only while Cache is
 * null and keeps the result there. The payment-status combo column reuses that cache through
 * LoadPaymentTypesAsync to list the distinct statuses. A row's download link runs GetInvoice,
 * which sets a progress cursor, fetches the PDF bytes and passes them to the JavaScript function
 * saveAsFile. Failures of either API call fill PopupContent and set PopupVisible, which opens a
 * DxPopup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using PortalKontrahenta.ApiService;
using PortalKontrahenta.Shared;
using PortalKontrahentaShared.ResponseModel;
using DevExpress.Blazor;

namespace PortalKontrahenta.Pages
{
    [Authorize]
    [Route("/invoices")]
    public class Invoices : ComponentBase
    {
        /// <summary>
        /// Null until the first successful load. A null API response leaves it null, so the next
        /// grid request calls the API again.
        /// </summary>
        IEnumerable<InvoiceEntry> Cache;
        [Inject]
        public ICursorManager CursorManager { get; set; }
        [Inject]
        IApiService API { get; set; }
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        /// <summary>
        /// Shows a loader image next to the page heading while invoices are being fetched.
        /// </summary>
        private bool DataLoading { get; set; }
        private string PopupContent { get; set; } = string.Empty;
        private bool PopupVisible { get; set; }
        /// <summary>
        /// Serves the grid's DataAsync. With Cache already set it returns at once with no API call,
        /// though the finally block still clears DataLoading and re-renders. After a failed fetch
        /// it returns null.
        /// </summary>
        async Task<IEnumerable<InvoiceEntry>> LoadDataAsync(CancellationToken token)
        {
            try
            {
                if (Cache is null)
                {
                    DataLoading = true;
                    // Re-renders before the await so the loader image is visible while the request
                    // is pending.
                    StateHasChanged();

                    var data = await API.GetInvoices(token);
                    if (data == null)
                    {
                        PopupVisible = true;
                        PopupContent =
                            "Nie udało się pobrać danych faktur. Prawdopodobnie nie masz uprawnień.";
                    }
                    else
                        Cache = data.Invoices;
                }
                return Cache;
            }
            finally
            {
                // Runs even if GetInvoices throws or the token is cancelled, so the loader never
                // stays on screen.
                DataLoading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// A null response and a response without PDF data both end in the popup. The download name
        /// comes from the row, e.g. InvoiceNumber 123 gives faktura_123.pdf.
        /// </summary>
        async Task GetInvoice(InvoiceEntry invoice)
        {
            try
            {
                StateHasChanged();
                // The link style reads CursorManager.CurrentCursor, so the progress cursor shows
                // on download links while the request runs.
                CursorManager.SetCursor(CursorType.Progress, timeout: 15000);
                var invoiceData = await API.GetInvoice(invoice.InvoiceId);
                if (invoiceData?.InvoicePdfData != null)
                {
                    await JSRuntime.InvokeVoidAsync(
                        "saveAsFile",
                        $"faktura_{invoice.InvoiceNumber}.pdf",
                        invoiceData.InvoicePdfData);
                }
                else
                {
                    PopupContent =
                            "Nie udało się pobrać faktury " + invoice.InvoiceNumber;
                    PopupVisible = true;
                }
            }
            finally
            {
                // Clears the cursor and re-renders so the link style loses the cursor rule again,
                // whether the download worked or failed.
                CursorManager.SetCursor(CursorType.Unset);
                StateHasChanged();
            }
        }
        /// <summary>
        /// Feeds the combo column's list of values. If the invoices are not loaded yet it loads
        /// them first. Statuses B, A, B become A, B, distinct and sorted. It returns null if Cache
        /// is still null after the load.
        /// </summary>
        async Task<IEnumerable<string>> LoadPaymentTypesAsync(CancellationToken token)
        {
            if (Cache is null)
            {
                await LoadDataAsync(token);
            }
            return
                Cache
                ?.Select(c => c.InvoicePaymentStatus)
                .Distinct()
                .OrderBy(c => c)
                .ToArray();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h3");
            builder.AddContent(1, "Moje Faktury ");
            if (DataLoading)
            {
                builder.AddMarkupContent(2, "<img src=\"img/portal_loader.gif\">");
            }
            builder.CloseElement();
            builder.AddMarkupContent(3, "\r\n\r\n");

            builder.OpenComponent<DxDataGrid<InvoiceEntry>>(4);
            // The grid calls this delegate with its own cancellation token, and that token is
            // passed on to API.GetInvoices.
            builder.AddAttribute(5, "DataAsync", new Func<CancellationToken, Task<IEnumerable<InvoiceEntry>>>(LoadDataAsync));
            builder.AddAttribute(6, "PageSize", 10);
            // Rows are identified by InvoiceId.
            builder.AddAttribute(7, "KeyFieldName", "InvoiceId");
            builder.AddAttribute(8, "AllowColumnDragDrop", false);
            builder.AddAttribute(9, "ShowFilterRow", true);
            builder.AddAttribute(10, "SelectionMode", DataGridSelectionMode.None);
            builder.AddAttribute(11, "ShowGroupPanel", true);
            builder.AddAttribute(12, "Columns", (RenderFragment)(columnsBuilder =>
            {
                columnsBuilder.OpenComponent<DxDataGridColumn>(13);
                columnsBuilder.AddAttribute(14, "Field", "InvoiceNumber");
                columnsBuilder.AddAttribute(15, "Caption", "Numer");
                // The grid starts out sorted by invoice number, ascending.
                columnsBuilder.AddAttribute(16, "SortIndex", 0);
                columnsBuilder.AddAttribute(17, "SortOrder", DataGridColumnSortOrder.Ascending);
                columnsBuilder.CloseComponent();
                columnsBuilder.AddMarkupContent(18, "\r\n    ");

                columnsBuilder.OpenComponent<DxDataGridDateEditColumn>(19);
                columnsBuilder.AddAttribute(20, "DisplayFormat", "dd-MM-yyyy");
                columnsBuilder.AddAttribute(21, "Field", "InvoiceIssueDate");
                columnsBuilder.AddAttribute(22, "Caption", "Data wystawienia");
                columnsBuilder.CloseComponent();
                columnsBuilder.AddMarkupContent(23, "\r\n    ");

                columnsBuilder.OpenComponent<DxDataGridDateEditColumn>(24);
                columnsBuilder.AddAttribute(25, "DisplayFormat", "dd-MM-yyyy");
                columnsBuilder.AddAttribute(26, "Field", "InvoicePaymentDate");
                columnsBuilder.AddAttribute(27, "Caption", "Data płatności");
                columnsBuilder.CloseComponent();
                columnsBuilder.AddMarkupContent(28, "\r\n    ");

                columnsBuilder.OpenComponent<DxDataGridComboBoxColumn<string>>(29);
                columnsBuilder.AddAttribute(30, "DataAsync", new Func<CancellationToken, Task<IEnumerable<string>>>(LoadPaymentTypesAsync));
                columnsBuilder.AddAttribute(31, "Field", "InvoicePaymentStatus");
                columnsBuilder.AddAttribute(32, "Caption", "Status płatności");
                columnsBuilder.CloseComponent();
                columnsBuilder.AddMarkupContent(33, "\r\n    ");

                columnsBuilder.OpenComponent<DxDataGridColumn>(34);
                columnsBuilder.AddAttribute(35, "Field", "OrderList");
                columnsBuilder.AddAttribute(36, "Caption", "Zlecenia");
                columnsBuilder.AddAttribute(37, "DisplayTemplate", (RenderFragment<object>)(context => templateBuilder =>
                {
                    // The row object arrives as object and is cast back. Long order lists are cut
                    // to 200px, and the full text stays available in the title tooltip.
                    var orderList = (context as InvoiceEntry).OrderList;
                    templateBuilder.OpenElement(38, "div");
                    templateBuilder.AddAttribute(39, "class", "d-block text-truncate");
                    templateBuilder.AddAttribute(40, "title", orderList);
                    templateBuilder.AddAttribute(41, "style", "max-width: 200px");
                    templateBuilder.AddContent(42, orderList);
                    templateBuilder.CloseElement();
                }));
                columnsBuilder.CloseComponent();
                columnsBuilder.AddMarkupContent(43, "\r\n        ");

                columnsBuilder.OpenComponent<DxDataGridColumn>(44);
                columnsBuilder.AddAttribute(45, "Field", "InvoiceId");
                columnsBuilder.AddAttribute(46, "Caption", "Pobierz");
                columnsBuilder.AddAttribute(47, "AllowFilter", false);
                columnsBuilder.AddAttribute(48, "AllowGroup", false);
                columnsBuilder.AddAttribute(49, "Width", "108px");
                columnsBuilder.AddAttribute(50, "TextAlignment", DataGridTextAlign.Right);
                columnsBuilder.AddAttribute(51, "DisplayTemplate", (RenderFragment<object>)(context => templateBuilder =>
                {
                    templateBuilder.OpenElement(52, "a");
                    // No style attribute value is written while no cursor is set.
                    templateBuilder.AddAttribute(53, "style", CursorManager.CurrentCursor == null ? string.Empty : "cursor: " + CursorManager.CurrentCursor + ";");
                    templateBuilder.AddAttribute(54, "href", "javascript:;");
                    // Captures this row's invoice. Using this as the receiver makes the component
                    // re-render after GetInvoice completes.
                    templateBuilder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GetInvoice(context as InvoiceEntry)));
                    templateBuilder.AddContent(56, "Pobierz...");
                    templateBuilder.CloseElement();
                }));
                columnsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(57, "\r\n\r\n");

            builder.OpenComponent<DxPopup>(58);
            builder.AddAttribute(59, "HeaderText", "Brak danych");
            builder.AddAttribute(60, "ShowCloseButton", true);
            builder.AddAttribute(61, "Visible", PopupVisible);
            // Keeps PopupVisible in step when the user closes the popup with its close button.
            builder.AddAttribute(62, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => PopupVisible = value));
            builder.AddAttribute(63, "ChildContent", (RenderFragment)(popupBuilder =>
            {
                popupBuilder.AddContent(64, PopupContent);
                popupBuilder.AddMarkupContent(65, "\r\n    <br><br>");
                popupBuilder.OpenComponent<DxButton>(66);
                popupBuilder.AddAttribute(67, "RenderStyle", ButtonRenderStyle.Primary);
                // The OK button only hides the popup. PopupContent stays set until the next
                // failure overwrites it.
                popupBuilder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PopupVisible = false));
                popupBuilder.AddAttribute(69, "Text", "OK");
                popupBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
