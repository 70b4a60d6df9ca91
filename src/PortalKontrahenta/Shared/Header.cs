/*
 * Renders the top bar for authenticated users: a logo link to the root, the signed-in user's login
 * and customer name, and a dropdown with links to change the password and to log out. Each time
 * parameters are set, it asks the injected AuthenticationStateProvider for the current state and
 * copies the UserLogin and UserCustomer claim values into private properties that the render tree
 * reads. Everything sits inside an AuthorizeView with only an Authorized fragment, so nothing is
 * rendered for anonymous users.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace PortalKontrahenta.Shared
{
    public class Header : ComponentBase
    {
        [Inject]
        private AuthenticationStateProvider AuthProvider { get; set; }

        private string UserName { get; set; }
        private string CustomerName { get; set; }

        /// <summary>
        /// Runs on first render and whenever the parent passes parameters again. If the user is not
        /// authenticated, the properties keep whatever they held before, which is null on a fresh
        /// instance.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            var authState = await AuthProvider.GetAuthenticationStateAsync();
            if (authState != null && authState.User != null && authState.User.Identity != null && authState.User.Identity.IsAuthenticated == true)
            {
                UserName = authState.User.Claims.FirstOrDefault(c => c.Type == "UserLogin").Value;
                CustomerName = authState.User.Claims.FirstOrDefault(c => c.Type == "UserCustomer").Value;
            }
            await base.OnParametersSetAsync();
        }

        /// <summary>
        /// Sequence numbers are fixed literals rather than counters, because Blazor's diffing
        /// matches frames by sequence number between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
            {
                content.OpenElement(2, "header");
                content.AddAttribute(3, "class", "p-3 mb-3 border-bottom");
                content.OpenElement(4, "div");
                content.AddAttribute(5, "class", "d-flex flex-wrap align-items-center justify-content-center justify-content-lg-start");
                content.OpenComponent<NavLink>(6);
                content.AddAttribute(7, "href", "/");
                content.AddAttribute(8, "class", "d-flex align-items-center mb-2 text-dark text-decoration-none me-lg-auto");
                content.AddAttribute(9, "ChildContent", (RenderFragment)(link =>
                {
                    link.AddMarkupContent(10, "<img src=\"img/separator_service_logo_RGB.svg\" class=\"bi me-2\" width=\"344\" height=\"80\" role=\"img\" aria-label=\"Bootstrap\">\r\n                    &nbsp;&nbsp;");
                    link.AddMarkupContent(11, "<span class=\"fs-4\">Strefa Klienta&nbsp;</span>");
                }));
                content.CloseComponent();
                content.AddMarkupContent(12, "\r\n\r\n                ");
                content.OpenElement(13, "span");
                content.AddAttribute(14, "class", "navbar-text");
                // AddContent writes text, not markup, so the names are HTML-encoded. For example,
                // UserName "user1" and CustomerName "C1" render as "user1 (C1)" followed by a
                // non-breaking space.
                content.AddContent(15, UserName);
                content.AddContent(16, " (");
                content.AddContent(17, CustomerName);
                content.AddContent(18, ") \u00A0");
                content.CloseElement();
                content.AddMarkupContent(19, "\r\n                ");
                content.OpenElement(20, "div");
                content.AddAttribute(21, "class", "dropdown text-end");
                // The toggle relies on Bootstrap's data-bs-toggle attribute, so the dropdown opens
                // only if Bootstrap's script is loaded on the page.
                content.AddMarkupContent(22, "<a href=\"#\" class=\"d-block link-dark text-decoration-none dropdown-toggle\" id=\"dropdownUser1\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\"><img src=\"img/user_image.png\" alt=\"mdo\" width=\"32\" height=\"32\" class=\"rounded-circle\"></a>\r\n                    ");
                content.OpenElement(23, "ul");
                content.AddAttribute(24, "class", "dropdown-menu text-small");
                content.AddAttribute(25, "aria-labelledby", "dropdownUser1");
                content.OpenElement(26, "li");
                content.OpenComponent<NavLink>(27);
                content.AddAttribute(28, "class", "dropdown-item");
                // An href without a leading slash is resolved by the browser relative to the
                // document's base URI.
                content.AddAttribute(29, "href", "changepassword");
                content.AddAttribute(30, "ChildContent", (RenderFragment)(link =>
                {
                    link.AddMarkupContent(31, "Zmień hasło");
                }));
                content.CloseComponent();
                content.CloseElement();
                content.AddMarkupContent(32, "\r\n                        ");
                content.AddMarkupContent(33, "<li><hr class=\"dropdown-divider\"></li>\r\n                        ");
                content.OpenElement(34, "li");
                content.OpenComponent<NavLink>(35);
                content.AddAttribute(36, "class", "dropdown-item");
                content.AddAttribute(37, "href", "logout");
                content.AddAttribute(38, "ChildContent", (RenderFragment)(link =>
                {
                    link.AddMarkupContent(39, "Wyloguj się");
                }));
                content.CloseComponent();
                content.CloseElement();
                // Closes, in order, the ul list, the dropdown div, the flex container div and the
                // header element opened above.
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
