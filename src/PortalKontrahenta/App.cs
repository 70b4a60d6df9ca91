/*
 * Builds the root component tree in code: authentication state is cascaded to a Router that scans
 * the Program assembly for routable components. A matched route renders through AuthorizeRouteView
 * with PortalLayout as the default layout. When authorization fails, it chooses between
 * RedirectToLogin for anonymous users and a static message for signed-in ones. Unmatched addresses
 * get a static message inside PortalLayout.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using PortalKontrahenta.Shared;

namespace PortalKontrahenta
{
    public class App : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // CascadingAuthenticationState wraps the whole router so that AuthorizeRouteView and
            // any AuthorizeView below it receive the current authentication state.
            builder.OpenComponent<CascadingAuthenticationState>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(authContent =>
            {
                authContent.OpenComponent<Router>(2);
                authContent.AddAttribute(3, "AppAssembly", typeof(Program).Assembly);
                authContent.AddAttribute(4, "PreferExactMatches", true);
                // Found is a RenderFragment<RouteData>: the outer lambda takes the matched route
                // and the inner one writes into the builder Blazor supplies.
                authContent.AddAttribute(5, "Found", (RenderFragment<RouteData>)(routeData => found =>
                {
                    found.OpenComponent<AuthorizeRouteView>(6);
                    found.AddAttribute(7, "RouteData", routeData);
                    found.AddAttribute(8, "DefaultLayout", typeof(PortalLayout));
                    found.AddAttribute(9, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorized =>
                    {
                        // Any null link in this chain, or an unauthenticated identity, counts as
                        // anonymous and goes to RedirectToLogin. An authenticated user who fails a
                        // policy or role check gets the message in the else branch instead.
                        if (context == null || context.User == null || context.User.Identity == null || !context.User.Identity.IsAuthenticated)
                        {
                            notAuthorized.OpenComponent<RedirectToLogin>(10);
                            notAuthorized.CloseComponent();
                        }
                        else
                        {
                            notAuthorized.AddMarkupContent(11, "<p>Brak dostępu</p>");
                        }
                    }));
                    found.CloseComponent();
                }));
                authContent.AddAttribute(12, "NotFound", (RenderFragment)(notFound =>
                {
                    notFound.OpenComponent<LayoutView>(13);
                    notFound.AddAttribute(14, "Layout", typeof(PortalLayout));
                    notFound.AddAttribute(15, "ChildContent", (RenderFragment)(layoutContent =>
                    {
                        layoutContent.AddMarkupContent(16, "<p>Niestety, pod tym adresem nic nie ma...</p>");
                    }));
                    notFound.CloseComponent();
                }));
                authContent.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
