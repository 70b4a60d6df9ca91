/*
 * Lists the current user's orders. It fetches them once through the API and serves later
 * LoadDataAsync calls from the cached list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using PortalKontrahenta.ApiService;
using PortalKontrahenta.Shared;
using PortalKontrahentaShared.RequestModel;
using PortalKontrahentaShared.ResponseModel;

namespace PortalKontrahenta.Pages
{
    [Authorize]
    [Route("/")]
    [Route("/orders")]
    public partial class Orders : ComponentBase
    {
        private bool DataLoading { get; set; }

        private IEnumerable<OrderListEntry> Cache;

        [Inject]
        private IApiService API { get; set; }

        /// <summary>
        /// The first call, while Cache is null, sets DataLoading and fetches. Later calls return
        /// Cache without a request. The finally block clears DataLoading on both paths and on
        /// failure, and a failed fetch leaves Cache null so the next call retries.
        /// </summary>
        private async Task<IEnumerable<OrderListEntry>> LoadDataAsync(CancellationToken token)
        {
            try
            {

                if (Cache == null)
                {
                    DataLoading = true;
                    StateHasChanged();


                    Cache = (await API.GetOrderList(token)).Orders;
                }

                return Cache;
            }
            finally
            {
                DataLoading = false;
                StateHasChanged();
            }
        }
    }
}
