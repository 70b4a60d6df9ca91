/*
 * On initialization, navigates to the login page with the current base-relative path, URL-escaped,
 * as returnUrl.
 */
using System;
using Microsoft.AspNetCore.Components;

namespace PortalKontrahenta.Shared
{
    public class RedirectToLogin : ComponentBase
    {
        [Inject]
        private NavigationManager NavManager { get; set; }

        protected override void OnInitialized()
        {
            NavManager.NavigateTo("login?returnUrl=" + Uri.EscapeDataString(NavManager.ToBaseRelativePath(NavManager.Uri)), false);
        }
    }
}
