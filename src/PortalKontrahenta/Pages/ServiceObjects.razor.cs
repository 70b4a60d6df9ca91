/*
 * Lists service objects from one cached API fetch and derives the sorted set of object types from
 * that cache. It also downloads an object's EKES PDF, showing a popup with a message when no file
 * can be saved. GetEKES and the list loader share DataLoading, so a download shows the same
 * loading state as the list fetch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using PortalKontrahenta.ApiService;
using PortalKontrahenta.Shared;
using PortalKontrahentaShared.RequestModel;
using PortalKontrahentaShared.ResponseModel;

namespace PortalKontrahenta.Pages
{
    [Authorize]
    [Route("/serviceobjects")]
    public partial class ServiceObjects : ComponentBase
    {
        private bool DataLoading { get; set; }

        private IEnumerable<ServiceObjectListEntry> Cache;

        private bool PopupVisible { get; set; }
        private string PopupContent { get; set; } = string.Empty;

        [Inject]
        private IApiService API { get; set; }
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Inject]
        public ICursorManager CursorManager { get; set; }

        /// <summary>
        /// Uses the same one-time caching as the order list: it fetches only while Cache is null,
        /// then reuses it. DataLoading is cleared in the finally block on every path, including a
        /// cache hit.
        /// </summary>
        private async Task<IEnumerable<ServiceObjectListEntry>> LoadDataAsync(CancellationToken token)
        {
            try
            {

                if (Cache == null)
                {
                    DataLoading = true;
                    StateHasChanged();
                    Cache = (await API.GetServiceObjects(token)).ServiceObjectList;
                }

                return Cache;
            }
            finally
            {
                DataLoading = false;
                StateHasChanged();
            }

        }

        private async Task GetEKES(ServiceObjectListEntry ServiceObject)
        {
            try
            {
                // Hides any earlier popup so an old message does not stay visible during a new
                // attempt.
                PopupVisible = false;
                DataLoading = true;
                StateHasChanged();

                CursorManager.SetCursor(CursorType.Progress, 15000);

                var result = await API.GetEKES(ServiceObject.ObjectId);

                // A file is saved only when the server sent no message and non-null PDF data. A
                // message that arrives with data still goes to the popup.
                if (string.IsNullOrWhiteSpace(result.Message) && result.EKESPdfData != null)
                {
                    await JSRuntime.InvokeVoidAsync("saveAsFile", $"{ServiceObject.ObjectName}_EKES.pdf", result.EKESPdfData);
                }
                else
                {
                    // The server's text is shown when present. A blank or whitespace-only message
                    // falls back to the fixed text.
                    PopupContent = string.IsNullOrWhiteSpace(result.Message) ? "Nie udało się pobrać Elektronicznej Książki Eksploatacji Separatora" : result.Message;
                    PopupVisible = true;
                }
                CursorManager.SetCursor(CursorType.Unset);
            }
            finally
            {
                DataLoading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Makes sure the cache is filled, then returns each distinct ObjectType once, in ascending
        /// order. For example, types "B", "A", "B" give "A", "B".
        /// </summary>
        private async Task<IEnumerable<string>> LoadObjectTypesAsync(CancellationToken token)
        {
            if (Cache == null)
            {
                await LoadDataAsync(token);
            }

            return Cache.Select(c => c.ObjectType).Distinct().OrderBy(c => c).ToArray();
        }
    }
}
