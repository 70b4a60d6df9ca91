/*
 * Builds the side navigation menu in code and shows it only as AuthorizeView's Authorized content.
 * On each parameter set the component reads the authentication state and sets HasInvoicesPerm from
 * a claim. BuildMenu then adds the invoices link only when that flag is true. Each link's icon and
 * label come from MenuItemContent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using System.Linq;
using System.Threading.Tasks;

namespace PortalKontrahenta.Shared
{
    public class SideBar : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.Inject]
        private AuthenticationStateProvider AuthProvider { get; set; }

        /// <summary>
        /// Becomes true only when an authenticated user has a first Perm1 claim whose value is
        /// exactly "1".
        /// </summary>
        private bool HasInvoicesPerm { get; set; } = false;

        protected override async Task OnParametersSetAsync()
        {
            AuthenticationState auth = await AuthProvider.GetAuthenticationStateAsync();
            if (auth != null && auth.User != null && auth.User.Identity != null)
            {
                if (auth.User.Identity.IsAuthenticated)
                {
                    // A missing claim yields null, which never equals "1". Only the first Perm1
                    // claim is looked at.
                    HasInvoicesPerm = auth.User.Claims.FirstOrDefault(c => c.Type == "Perm1")?.Value == "1";
                }
            }

            await base.OnParametersSetAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The lambda ignores the state and returns BuildMenu. With no NotAuthorized content,
            // anonymous users see nothing.
            RenderFragment<AuthenticationState> authorized = context => BuildMenu;

            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Authorized", authorized);
            builder.CloseComponent();
        }

        /// <summary>
        /// Has its own sequence series because AuthorizeView renders it as a separate fragment.
        /// Each number stays fixed per line so Blazor's diff matches elements across renders.
        /// </summary>
        private void BuildMenu(RenderTreeBuilder builder)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-auto col-md-2 col-xl-2 px-sm-2 px-0");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex flex-column align-items-center align-items-sm-start px-3 pt-2 text-white");
            builder.AddAttribute(6, "style", "min-height: 80vh !important;");
            builder.AddMarkupContent(7, "<a href=\"/\" class=\"d-flex align-items-center pb-3 mb-md-0 me-md-auto text-white text-decoration-none\"></a>\r\n                ");
            builder.OpenElement(8, "ul");
            builder.AddAttribute(9, "class", "nav nav-pills flex-column mb-sm-auto mb-0 align-items-center align-items-sm-start");
            builder.AddAttribute(10, "id", "menu");

            builder.OpenElement(11, "li");
            builder.AddAttribute(12, "class", "nav-item");
            builder.OpenComponent<NavLink>(13);
            builder.AddAttribute(14, "href", "/");
            builder.AddAttribute(15, "class", "nav-link align-middle px-0");
            builder.AddAttribute(16, "ActiveClass", "text-dark");
            builder.AddAttribute(17, "Match", NavLinkMatch.All);
            // Match All marks the home link active only on the exact root path. Prefix matching on
            // "/" would match every page.
            builder.AddAttribute(18, "ChildContent", MenuItemContent("bi-stack", "ZLECENIA"));
            builder.CloseComponent();
            builder.CloseElement();

            // The conditional block keeps fixed sequence numbers of its own, so toggling the flag
            // inserts or removes only this item.
            if (HasInvoicesPerm)
            {
                builder.OpenElement(21, "li");
                builder.OpenComponent<NavLink>(22);
                builder.AddAttribute(23, "href", "invoices");
                builder.AddAttribute(24, "class", "nav-link align-middle px-0");
                builder.AddAttribute(25, "ActiveClass", "text-dark");
                builder.AddAttribute(26, "Match", NavLinkMatch.All);
                builder.AddAttribute(27, "ChildContent", MenuItemContent("bi-file-earmark-ruled", "FAKTURY"));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(30, "li");
            // Without Match, NavLink uses prefix matching, so subpaths also highlight this item.
            builder.OpenComponent<NavLink>(31);
            builder.AddAttribute(32, "href", "serviceobjects");
            builder.AddAttribute(33, "class", "nav-link px-0 align-middle");
            builder.AddAttribute(34, "ActiveClass", "text-dark");
            builder.AddAttribute(35, "ChildContent", MenuItemContent("bi-building", "OBIEKTY"));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(38, "\r\n                    ");

            builder.OpenElement(39, "li");
            builder.OpenComponent<NavLink>(40);
            builder.AddAttribute(41, "href", "contact");
            builder.AddAttribute(42, "class", "nav-link px-0 align-middle");
            builder.AddAttribute(43, "ActiveClass", "text-dark");
            builder.AddAttribute(44, "ChildContent", MenuItemContent("bi-mailbox", "KONTAKT"));
            builder.CloseComponent();
            builder.CloseElement();

            // Closes the ul. The last two closes end the flex div and then the outer column div.
            builder.CloseElement();
            builder.AddMarkupContent(47, "\r\n                <hr>\r\n                ");
            builder.AddMarkupContent(48, "<small class=\"text-muted\">dev&amp;design<br><a href=\"https://talteno.example\" target=\"_blank\">talteno</a></small><br>");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits an icon whose class is fs-4 plus iconClass, then a label span hidden below the sm
        /// breakpoint. Both are added as markup strings, with sequence numbers starting at 0.
        /// </summary>
        private static RenderFragment MenuItemContent(string iconClass, string text) => content =>
        {
            content.AddMarkupContent(0, "<i class=\"fs-4 " + iconClass + "\"></i> ");
            content.AddMarkupContent(1, "<span class=\"ms-1 d-none d-sm-inline\">" + text + "</span>");
        };
    }
}
