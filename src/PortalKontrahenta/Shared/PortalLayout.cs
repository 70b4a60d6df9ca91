/*
 * Layout for routed pages: authenticated users get a container with the header, side bar and page
 * body, and the container's inline cursor style follows the shared ICursorManager. It subscribes
 * to the manager's StateHasChanged event on initialization, so a cursor change re-renders the
 * layout. Users who are not authorized see only the page body.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace PortalKontrahenta.Shared
{
    public class PortalLayout : LayoutComponentBase
    {
        [Inject]
        public ICursorManager CursorManager { get; set; }

        /// <summary>
        /// The manager raises the event from SetCursor and from its timer's Elapsed handler, which
        /// can run off the renderer's context, so the re-render is dispatched through InvokeAsync.
        /// </summary>
        private void CursorManager_StateHasChanged(object sender, EventArgs e)
        {
            InvokeAsync(() => { StateHasChanged(); });
        }

        protected override Task OnInitializedAsync()
        {
            CursorManager.StateHasChanged += CursorManager_StateHasChanged;
            return base.OnInitializedAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
            {
                content.OpenElement(2, "div");
                content.AddAttribute(3, "class", "container-fluid");
                // A null cursor gives an empty style, while CursorType.Wait gives "cursor: wait;".
                content.AddAttribute(4, "style", (CursorManager.CurrentCursor == null) ? String.Empty : "cursor: " + CursorManager.CurrentCursor + ";");
                content.OpenComponent<Header>(5);
                content.CloseComponent();
                content.AddMarkupContent(6, "\r\n            ");
                content.OpenElement(7, "div");
                content.AddAttribute(8, "class", "row flex-nowrap");
                content.OpenComponent<SideBar>(9);
                content.CloseComponent();
                content.AddMarkupContent(10, "\r\n                ");
                content.OpenElement(11, "div");
                content.AddAttribute(12, "class", "col py-3");
                content.AddContent(13, Body);
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
            }));
            builder.AddAttribute(14, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => content =>
            {
                content.AddContent(15, Body);
            }));
            builder.CloseComponent();
        }
    }
}
