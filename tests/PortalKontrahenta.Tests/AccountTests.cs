/*
 * Exercises sign-in, sign-out and password reset through the rendered client, using the inherited
 * Open, LogIn, Api and MailDuring helpers. Each test drives pages through element ids, then checks
 * the navigation address, the alert boxes or the authentication state. The reset tests read the
 * text that MailDuring returns to pull out the link or the new password, and feed it back into the
 * app or the API. The last test registers an HttpClient that cannot connect, to check the message
 * shown when the server is out of reach.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using PortalKontrahenta.Pages;
using PortalKontrahentaShared.RequestModel;
using Xunit;

namespace PortalKontrahenta.Tests
{
    public class AccountTests : PortalTestContext
    {
        [Fact]
        public void AnonymousVisitorIsSentToLoginWithReturnUrl()
        {
            // Opening an address while signed out must end on the login form, with the requested
            // path kept, escaped, in returnUrl: orders/1001 becomes orders%2F1001.
            var app = Open("orders/1001");

            app.WaitForElement("#inputPassword");
            Assert.Equal("http://localhost/login?returnUrl=orders%2F1001", Navigation.Uri);
        }

        [Fact]
        public void UnknownAddressSaysNothingIsThere()
        {
            var app = Open("nic-tu-nie-ma");

            app.WaitForAssertion(() => Assert.Contains("Niestety, pod tym adresem nic nie ma...", app.Markup));
        }

        /// <summary>
        /// The login page alone: in the browser its navigation to returnUrl comes before the re-render that the new
        /// authentication state asks for, while bUnit renders at once, so the whole app would race it here
        /// </summary>
        private IRenderedComponent<Login> LogInThrough(string uri, string password)
        {
            Navigation.NavigateTo(uri);
            var login = Render<Login>();
            login.Find("#inputEmail").Change(InvoiceUser);
            login.Find("#inputPassword").Change(password);
            login.Find("form").Submit();
            return login;
        }

        [Fact]
        public void LoginRefusesWrongPasswordThenLandsOnReturnUrl()
        {
            var login = LogInThrough("login?returnUrl=serviceobjects", "zle-haslo");
            // A wrong password keeps the user on the same Login component, which shows the refusal
            // in its warning box.
            login.WaitForAssertion(() => Assert.Contains("Nieprawidłowe dane logowania", login.Find(".alert-warning").TextContent));

            // The retry on that same component must still land on the returnUrl given at the
            // start, /serviceobjects.
            login.Find("#inputPassword").Change(InvoiceUserPassword);
            login.Find("form").Submit();

            login.WaitForAssertion(() => Assert.Equal("http://localhost/serviceobjects", Navigation.Uri));
            // App is rendered only now, after the navigation, so its header already reads the
            // signed-in login and the customer name.
            var app = Render<App>();
            app.WaitForAssertion(() => Assert.Contains("jan.kowalski@orzel.example (Stacja Paliw Orzeł Sp. z o.o.)", app.Find("header").TextContent));
            // The invoices menu item shows because this user's token carries Perm1 of 1, which
            // AuthStateComesFromStoredToken checks.
            Assert.Contains("FAKTURY", app.Find("#menu").TextContent);
        }

        [Fact]
        public void LoginRefusesReturnUrlOnAnotherHost()
        {
            // The returnUrl is an absolute address on another host, escaped as a query value.
            var login = LogInThrough("login?returnUrl=" + Uri.EscapeDataString("http://obcy.example/orders"), InvoiceUserPassword);

            // A valid sign-in with a foreign returnUrl must land on the site root and stay on
            // localhost.
            login.WaitForAssertion(() => Assert.Equal("http://localhost/", Navigation.Uri));
        }

        [Fact]
        public async Task LogoutSignsOutWithItsMessage()
        {
            await LogIn(InvoiceUser, InvoiceUserPassword);

            var app = Open("logout");

            app.WaitForAssertion(() => Assert.Contains("Poprawnie wylogowano", app.Find(".alert-info").TextContent));
            var state = await Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
            Assert.False(state.User.Identity.IsAuthenticated);
            // After logout the order list call must give null, since the server only answers the
            // orders endpoint for an authorized caller.
            Assert.Null(await Api.GetOrderList(default));
        }

        [Fact]
        public async Task AuthStateComesFromStoredToken()
        {
            var token = (await Api.AuthenticateUser(new AuthorizeRequest { Username = InvoiceUser, Password = InvoiceUserPassword })).BearerToken;
            // The token reaches the app only through the mocked localStorage.getItem call for the
            // authToken key, so the claims checked below can only come from that stored value.
            JSInterop.Setup<string>("localStorage.getItem", "authToken").SetResult(token);

            var user = (await Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync()).User;

            Assert.Equal(InvoiceUser, user.FindFirst("UserLogin").Value);
            // UserLogin and Perm1 are the claim names the authenticate endpoint writes, and Perm1
            // is 1 for a user with invoice rights.
            Assert.Equal("1", user.FindFirst("Perm1").Value);
            Assert.NotNull(await Api.GetOrderList(default));
        }

        [Fact]
        public async Task PasswordResetRequestMailsLoginLink()
        {
            var app = Open("login");
            // Clicking a.small leads to the form that asks for a reset link.
            app.WaitForElement("a.small").Click();
            app.WaitForElement("#inputEmail").Change("nikt@nigdzie.example");
            app.Find("form").Submit();
            // An unknown login gets the resetpassword endpoint's not-found message.
            app.WaitForAssertion(() => Assert.Contains("Nie znaleziono użytkownika", app.Find(".alert-warning").TextContent));
            app.Find("a.small").Click();
            app.WaitForElement("#inputEmail").Change(PlainUser);

            var mail = await MailDuring(() =>
            {
                app.Find("form").Submit();
                app.WaitForElement(".alert-info");
                return Task.CompletedTask;
            });

            // The token is 16 random bytes written as lowercase hex, two digits each, so it is
            // exactly 32 characters long.
            Assert.Matches("http://localhost/login/[0-9a-f]{32}", mail);
        }

        [Fact]
        public async Task ResetLinkSetsNewPasswordOnce()
        {
            // Only the relative login/<token> part of the mailed link is kept and later opened
            // inside the app.
            var link = Regex.Match(await MailDuring(() => Api.ResetPassword(new PasswordResetRequest { Username = PlainUser })), "login/[0-9a-f]+").Value;

            IRenderedComponent<App> app = null;
            var mail = await MailDuring(() =>
            {
                app = Open(link);
                app.WaitForAssertion(() => Assert.Contains("Hasło zostało zresetowane", app.Find(".alert-success").TextContent));
                return Task.CompletedTask;
            });
            // The new password is 9 random bytes in Base64: 12 characters with no padding and no
            // spaces, so \S+ takes all of it.
            var newPassword = Regex.Match(mail, "hasło: (\\S+)").Groups[1].Value;
            Assert.NotNull(await Api.AuthenticateUser(new AuthorizeRequest { Username = PlainUser, Password = newPassword }));

            await DisposeComponentsAsync();
            // Opening the same link again must fail, because validating the token removed it from
            // the server's token table.
            app = Open(link);
            app.WaitForAssertion(() => Assert.Contains("nieprawidłowy albo został już użyty", app.Find(".alert-warning").TextContent));
        }

        [Fact]
        public async Task UnreachablePortalIsReportedOnLoginAndPasswordReset()
        {
            // Every connection attempt throws before a request goes out, so each call fails as if
            // the server were down; the client is registered before the app is opened.
            Services.AddScoped(sp => new HttpClient(new SocketsHttpHandler { ConnectCallback = (_, _) => throw new HttpRequestException("brak połączenia") })
            {
                BaseAddress = new Uri("http://localhost/")
            });
            const string unavailable = "Portal aktualnie niedostępny, prosimy spróbować później.";

            var app = Open("login");
            app.WaitForElement("#inputEmail").Change(InvoiceUser);
            app.Find("#inputPassword").Change(InvoiceUserPassword);
            app.Find("form").Submit();
            app.WaitForAssertion(() => Assert.Equal(unavailable, app.Find(".alert-warning").TextContent.Trim()));

            app.Find("a.small").Click();
            app.WaitForElement("#inputEmail").Change(PlainUser);
            app.Find("form").Submit();
            app.WaitForAssertion(() => Assert.Equal(unavailable, app.Find(".alert-warning").TextContent.Trim()));

            await DisposeComponentsAsync();
            // A well-formed 32-digit hex token, so the page goes on to validate it and meets the
            // failing connection.
            app = Open("login/0123456789abcdef0123456789abcdef");
            app.WaitForAssertion(() => Assert.Equal(unavailable, app.Find(".alert-warning").TextContent.Trim()));
        }
    }
}
