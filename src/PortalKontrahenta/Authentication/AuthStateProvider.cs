/*
 * Builds Blazor's authentication state from a JWT. The token is read from local storage on the
 * first request and cached in currentState. NotifyUserAuthentication replaces it on sign-in and
 * NotifyUserLogout on sign-out, and each raises the state-changed event. Building a signed-in
 * state also sets the API client's bearer header, so after a reload the first
 * GetAuthenticationStateAsync restores that header too. Claims are decoded locally from the
 * token's payload, without a server call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using PortalKontrahenta.ApiService;

namespace PortalKontrahenta.Authentication
{
    /// <summary>
    /// Authentication state from the bearer token that AuthenticationService keeps under "authToken" in local storage
    /// </summary>
    public class AuthStateProvider : AuthenticationStateProvider
    {
        private readonly ILocalStorageService localStorage;
        private readonly IApiService apiService;
        /// <summary>
        /// Null until first read. After that, storage is never consulted again, so later token
        /// changes reach this class only through the Notify methods.
        /// </summary>
        private AuthenticationState currentState;

        public AuthStateProvider(ILocalStorageService localStorage, IApiService apiService)
        {
            this.localStorage = localStorage;
            this.apiService = apiService;
        }

        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            if (currentState == null)
                currentState = CreateState(await localStorage.GetItemAsStringAsync("authToken"));
            return currentState;
        }

        public void NotifyUserAuthentication(string token)
        {
            currentState = CreateState(token);
            NotifyAuthenticationStateChanged(Task.FromResult(currentState));
        }

        public void NotifyUserLogout()
        {
            currentState = CreateState(null);
            NotifyAuthenticationStateChanged(Task.FromResult(currentState));
        }

        private AuthenticationState CreateState(string token)
        {
            // A blank token gives an identity with no authentication type, which Blazor treats as
            // not authenticated.
            if (string.IsNullOrWhiteSpace(token))
                return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()));

            apiService.SetDefaultAuthorizationHeaders(new AuthenticationHeaderValue("bearer", token));
            // Passing "jwt" as the authentication type is what makes IsAuthenticated true.
            return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(ParseClaims(token), "jwt")));
        }

        private static IEnumerable<Claim> ParseClaims(string token)
        {
            // Takes the middle part of header.payload.signature and turns base64url characters
            // back into the standard base64 alphabet. A token without a dot throws
            // IndexOutOfRangeException here.
            var payload = token.Split('.')[1].Replace('-', '+').Replace('_', '/');
            // Pads to a multiple of four. A length of 10 gets (4 - 2) % 4 = 2 '=' characters, and
            // a length of 12 gets (4 - 0) % 4 = 0.
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            var values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(Convert.FromBase64String(payload));
            // Each top-level JSON property becomes one claim with its value as text, so an array
            // value becomes a single claim holding the array's JSON text.
            return values.Select(v => new Claim(v.Key, v.Value.ToString()));
        }
    }
}
