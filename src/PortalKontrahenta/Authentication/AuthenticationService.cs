/*
 * Signs a user in and out. Login sends the credentials to the API service and, when the result is
 * not null, stores the bearer token in browser local storage, tells the authentication state
 * provider about it and sets it as the default authorization header. Logout undoes those three
 * steps in the same order.
 */
#nullable disable
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using PortalKontrahenta.ApiService;
using PortalKontrahentaShared.RequestModel;
using PortalKontrahentaShared.ResponseModel;

namespace PortalKontrahenta.Authentication
{
    public class AuthenticationService : IAuthenticationService
    {
        private readonly IApiService apiService;
        private readonly AuthenticationStateProvider authStateProvider;
        private readonly ILocalStorageService localStorage;

        public AuthenticationService(IApiService apiService, AuthenticationStateProvider authStateProvider, ILocalStorageService localStorage)
        {
            this.apiService = apiService;
            this.authStateProvider = authStateProvider;
            this.localStorage = localStorage;
        }

        public async Task<AuthorizeResponse> Login(AuthorizeRequest user)
        {
            var authResult = await apiService.AuthenticateUser(user);

            // A null result returns an empty response and leaves local storage, authentication
            // state and headers unchanged, so no token is kept.
            if (authResult == null)
                return new AuthorizeResponse();

            await localStorage.SetItemAsStringAsync("authToken", authResult.BearerToken);

            ((AuthStateProvider)authStateProvider).NotifyUserAuthentication(authResult.BearerToken);
            // Later API requests carry the token under the "bearer" scheme until Logout clears the
            // default header.
            apiService.SetDefaultAuthorizationHeaders(new AuthenticationHeaderValue("bearer", authResult.BearerToken));

            return authResult;
        }

        public async Task Logout()
        {
            await localStorage.RemoveItemAsync("authToken");
            ((AuthStateProvider)authStateProvider).NotifyUserLogout();
            apiService.SetDefaultAuthorizationHeaders(null);
        }
    }
}
