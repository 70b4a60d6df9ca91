using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Bunit;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using PortalKontrahenta.ApiService;
using PortalKontrahenta.Authentication;
using PortalKontrahenta.Shared;
using PortalKontrahentaShared.RequestModel;
using Xunit;

// the server stand-in writes its mail to the console, which MailDuring reads
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PortalKontrahenta.Tests
{
    /// <summary>
    /// The client's services registered as Program.cs registers them, their HttpClient talking to stubs/PortalApi run in-process
    /// </summary>
    public abstract class PortalTestContext : BunitContext
    {
        protected const string InvoiceUser = "jan.kowalski@orzel.example";
        protected const string InvoiceUserPassword = "Orzel2026!";
        protected const string PlainUser = "anna.nowak@orzel.example";
        protected const string PlainUserPassword = "Nowak2026!";

        /// <summary>
        /// Each test instance gets its own in-process server, disposed along with the context.
        /// </summary>
        private readonly WebApplicationFactory<PortalApi.Program> server = new WebApplicationFactory<PortalApi.Program>();

        protected PortalTestContext()
        {
            // Calls go through a real HTTP pipeline, so waits need more time than bUnit's default.
            DefaultWaitTimeout = TimeSpan.FromSeconds(10);
            // Loose mode returns defaults for JS calls that have no setup, such as saveAsFile,
            // while still recording them for SavedPdf.
            JSInterop.Mode = JSRuntimeMode.Loose;
            // Every HttpClient comes from the factory, so requests reach the stub without a
            // network.
            Services.AddScoped(sp => server.CreateClient());
            Services.AddBlazoredLocalStorage();
            // bUnit's placeholders give way to the real authorization services
            Services.RemoveAll<IAuthorizationService>();
            Services.RemoveAll<IAuthorizationPolicyProvider>();
            // AddAuthorizationCore only adds services that are not yet registered, so the removals
            // above have to come first.
            Services.AddAuthorizationCore();
            Services.AddScoped<IApiService, PortalApiService>();
            Services.AddScoped<IAuthenticationService, AuthenticationService>();
            Services.AddScoped<AuthenticationStateProvider, AuthStateProvider>();
            Services.AddDevExpressBlazor();
            Services.AddScoped<ICursorManager, CursorManager>();
        }

        protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

        protected IApiService Api => Services.GetRequiredService<IApiService>();

        /// <summary>
        /// Uses the real authentication service, so logging in before Open makes the app render
        /// already signed in.
        /// </summary>
        protected Task LogIn(string login, string password)
        {
            return Services.GetRequiredService<IAuthenticationService>().Login(new AuthorizeRequest { Username = login, Password = password });
        }

        /// <summary>
        /// The whole app, as the browser shows it at this address
        /// </summary>
        protected IRenderedComponent<App> Open(string uri)
        {
            // Navigating before the render lets the router pick up the address on the first
            // render.
            Navigation.NavigateTo(uri);
            return Render<App>();
        }

        /// <summary>
        /// What the server writes to its console while the action runs
        /// </summary>
        protected static async Task<string> MailDuring(Func<Task> action)
        {
            // Console.Out is process-wide, so tests run one at a time, and the finally block
            // restores it even when the action throws.
            var console = Console.Out;
            var mail = new StringWriter();
            Console.SetOut(mail);
            try
            {
                await action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return mail.ToString();
        }

        /// <summary>
        /// The file name of the page's one saveAsFile call, once its bytes are seen to be a PDF
        /// </summary>
        protected string SavedPdf(IRenderedComponent<App> app)
        {
            // The download follows an async fetch, so wait for the call; Single fails if the page
            // saved more than one file.
            app.WaitForAssertion(() => JSInterop.VerifyInvoke("saveAsFile"));
            var call = JSInterop.Invocations["saveAsFile"].Single();
            // The call's arguments are the file name and then the bytes, which must start with the
            // PDF header.
            Assert.Equal("%PDF", Encoding.ASCII.GetString((byte[])call.Arguments[1], 0, 4));
            return (string)call.Arguments[0];
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                server.Dispose();
            base.Dispose(disposing);
        }
    }
}
