/*
 * Code-behind for a login page. It signs users in through the authentication service, then
 * redirects to a local returnUrl or the site root. It also sends password-reset requests and
 * validates a reset token through the API service. When parameters are set, it handles logout and
 * redirects already-authenticated users. The methods share the DataLoading flag, the message
 * strings and CurrentPageMode, and each method clears or sets them before calling StateHasChanged.
 */
using Blazored.LocalStorage;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using PortalKontrahenta.ApiService;
using PortalKontrahenta.Authentication;
using PortalKontrahentaShared.RequestModel;
using PortalKontrahentaShared.ResponseModel;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace PortalKontrahenta.Pages
{
    public partial class Login
    {
        [Inject]
        private IAuthenticationService authenticationService { get; set; }
        [Inject]
        private NavigationManager NavManager { get; set; }
        [Inject]
        private Microsoft.AspNetCore.Components.Authorization.AuthenticationStateProvider AuthStateProvider { get; set; }
        [Inject]
        private IApiService ApiService { get; set; }
        /// <summary>
        /// When this is non-blank, OnParametersSetAsync switches to PasswordResetValidate mode and
        /// submits the token to the API.
        /// </summary>
        [Parameter] public string PasswordResetToken { get; set; }

        public LoginPageMode CurrentPageMode { get; set; }
        private string PasswordResetInfoMessage { get; set; } = string.Empty;
        private string PasswordResetErrorMessage { get; set; } = string.Empty;

        private AuthorizeRequest LoginModel { get; } = new AuthorizeRequest();
        private PasswordResetRequest PasswordResetModel { get; } = new PasswordResetRequest();

        private string LoginErrorMessage { get; set; } = string.Empty;
        private string LogoutInfoMessage { get; set; } = string.Empty;

        /// <summary>
        /// PerformLogin and PerformPwdReset set this to true on entry and reset it in finally, so
        /// it returns to false after success, rejection or an exception.
        /// </summary>
        private bool DataLoading { get; set; } = false;

        private async void PerformLogin()
        {
            try
            {
                DataLoading = true;

                // Clearing both messages first keeps an earlier logout notice or error from
                // showing beside the new outcome.
                LogoutInfoMessage = string.Empty;
                LoginErrorMessage = string.Empty;

                var result = await authenticationService.Login(new AuthorizeRequest()
                {
                    Username = LoginModel.Username,
                    Password = LoginModel.Password
                });

                // A login counts as successful only when a response arrives carrying a non-empty
                // bearer token; a null result or an empty token gives the invalid-credentials
                // message.
                if (result != null && !string.IsNullOrEmpty(result.BearerToken))
                {
                    // Reads the raw query string, for example "?returnUrl=%2Forders", which
                    // ParseQuery decodes to returnUrl "/orders".
                    var query = NavManager.ToAbsoluteUri(NavManager.Uri).Query;
                    // A returnUrl is followed only when IsLocalUrl accepts it; otherwise
                    // navigation goes to the application base URI.
                    if (Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(query).TryGetValue("returnUrl", out var returnUrl)
                        && IsLocalUrl(returnUrl))
                        NavManager.NavigateTo(returnUrl, false);
                    else
                        NavManager.NavigateTo(NavManager.BaseUri, false);

                    // Returning from inside try still runs the finally block, so DataLoading is
                    // cleared and a render is requested even after navigation.
                    return;
                }
                else
                {
                    LoginErrorMessage = "Nieprawidłowe dane logowania";
                }
            }
            catch (Exception ex)
            {
                LoginErrorMessage = $"Portal aktualnie niedostępny, prosimy spróbować później.";
            }
            finally
            {
                DataLoading = false;
                StateHasChanged();
            }
        }

        private bool IsLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return false;

            var baseUri = new Uri(NavManager.BaseUri);
            return Uri.TryCreate(baseUri, url, out var target) && baseUri.IsBaseOf(target);
        }

        private async void PerformPwdReset()
        {
            try
            {
                DataLoading = true;
                LogoutInfoMessage = string.Empty;
                LoginErrorMessage = string.Empty;
                PasswordResetInfoMessage = string.Empty;
                PasswordResetErrorMessage = string.Empty;

                // The request model is sent exactly as the user filled it in.
                var result = await ApiService.ResetPassword(PasswordResetModel);

                // A null response means nothing usable came back, which gets its own message,
                // separate from a server-reported failure and from an exception.
                if (result != null && result.Success)
                {
                    PasswordResetInfoMessage = result.Message;
                }
                else if (result != null && !result.Success)
                {
                    PasswordResetErrorMessage = result.Message;
                }
                else
                {
                    PasswordResetErrorMessage = $"Brak odpowiedzi z serwera, prosimy spróbować później...";
                }
            }
            catch (Exception ex)
            {
                PasswordResetErrorMessage = $"Portal aktualnie niedostępny, prosimy spróbować później.";
            }
            finally
            {
                DataLoading = false;
                StateHasChanged();
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            if (AuthStateProvider is not null)
            {
                var authState = await AuthStateProvider.GetAuthenticationStateAsync();
                if (authState is not null && authState.User is not null 
                    && authState.User.Identity is not null && authState.User.Identity.IsAuthenticated)
                {
                    // The check matches "logout" anywhere in the current URI, query included.
                    if(NavManager.Uri.Contains("logout"))
                    {
                        // An authenticated user on a logout URL is signed out and stays on the
                        // page with a confirmation; any other authenticated visit is sent to the
                        // site root.
                        await authenticationService.Logout();
                        LogoutInfoMessage = "Poprawnie wylogowano";
                    }
                    else
                        NavManager.NavigateTo(NavManager.BaseUri, false);
                }
                else if (NavManager.Uri.Contains("logout"))
                {
                    LogoutInfoMessage = "Poprawnie wylogowano";
                    // "login" is resolved relative to the base URI, so the user lands on the plain
                    // login address.
                    NavManager.NavigateTo("login", false);
                }
            }

            if (!string.IsNullOrWhiteSpace(PasswordResetToken))
            {
                // Switching mode and rendering before the await lets the validation view appear
                // while the token request is still pending.
                CurrentPageMode = LoginPageMode.PasswordResetValidate;
                StateHasChanged();
                try
                {
                    var result = await ApiService.TokenResetPassword(new TokenResetRequest() { PasswordToken = PasswordResetToken });

                    if (result != null && result.Success)
                    {
                        PasswordResetInfoMessage = result.Message;
                    }
                    else if (result != null && !result.Success)
                    {
                        PasswordResetErrorMessage = result.Message;
                    }
                    else
                    {
                        PasswordResetErrorMessage = $"Brak odpowiedzi z serwera, prosimy spróbować później...";
                    }
                }
                catch (Exception ex)
                {
                    PasswordResetErrorMessage = $"Portal aktualnie niedostępny, prosimy spróbować później.";
                }
                finally
                {
                    // Renders again once the validation result or error message has been set.
                    StateHasChanged();
                }
            }

            await base.OnParametersSetAsync();
        }
    }
}
