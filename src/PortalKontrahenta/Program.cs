/*
 * Entry point of the WebAssembly client: creates the host, mounts App into the page element with
 * id app, registers services, then builds and runs the host. Registrations include an HttpClient,
 * local storage, authorization, the API and authentication services, a custom authentication state
 * provider, a memory cache, OIDC options, DevExpress components and the cursor manager.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Blazored.LocalStorage;
using PortalKontrahenta.ApiService;
using PortalKontrahenta.Authentication;
using PortalKontrahenta.Shared;

namespace PortalKontrahenta
{
    public class Program
    {
        private static async Task DebugDelayAsync()
        {
        }

        public static async Task Main(string[] args)
        {
            await DebugDelayAsync();
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("#app");

            // The client's base address is the host's base address, so relative request URIs
            // resolve against the app's own origin.
            builder.Services.AddScoped(sp => new HttpClient 
                                                {
                                                    BaseAddress = new Uri(builder.HostEnvironment.BaseAddress)
                                                });
            builder.Services.AddBlazoredLocalStorage();
            builder.Services.AddAuthorizationCore();
            builder.Services.AddScoped<IApiService, PortalApiService>();
            builder.Services.AddScoped<IAuthenticationService, AuthenticationService>();
            builder.Services.AddScoped<AuthenticationStateProvider, AuthStateProvider>();
            builder.Services.AddMemoryCache();

            // Provider options are filled from the "Local" configuration section.
            builder.Services.AddOidcAuthentication(options => builder.Configuration.Bind("Local", options.ProviderOptions));
            builder.Services.AddDevExpressBlazor();
            builder.Services.AddScoped<ICursorManager, CursorManager>();
            await builder.Build().RunAsync();
        }
    }
}
