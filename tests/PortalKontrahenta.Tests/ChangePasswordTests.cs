/*
 * Checks the change password page end to end: a signed-in user fills the form, and the test then
 * signs in through the API to see whether the stored password changed.
 */
using System.Threading.Tasks;
using Bunit;
using PortalKontrahentaShared.RequestModel;
using Xunit;

namespace PortalKontrahenta.Tests
{
    public class ChangePasswordTests : PortalTestContext
    {
        /// <summary>
        /// Fills and submits the form, checking along the way that the short password abc is rated
        /// as very weak and that submit stays disabled until both new password fields match.
        /// </summary>
        private IRenderedComponent<App> FillForm(string oldPassword, string newPassword)
        {
            var app = Open("changepassword");
            app.WaitForElement("#inputOldPassword").Change(oldPassword);
            app.Find("#inputNewPassword1").Input("abc");
            Assert.Equal("Bardzo słabe", app.Find("#passwordStrength").TextContent);
            app.Find("#inputNewPassword1").Input(newPassword);
            Assert.True(app.Find("button[type=submit]").HasAttribute("disabled"));
            app.Find("#inputNewPassword2").Input(newPassword);
            Assert.False(app.Find("button[type=submit]").HasAttribute("disabled"));
            app.Find("form").Submit();
            return app;
        }

        [Fact]
        public async Task ChangedPasswordLogsIn()
        {
            await LogIn(PlainUser, PlainUserPassword);

            var app = FillForm(PlainUserPassword, "Nowe-Haslo-2027");

            app.WaitForAssertion(() => Assert.Contains("Hasło zostało zmienione", app.Find(".alert-success").TextContent));
            // After a successful change the strength indicator is back to Brak.
            Assert.Equal("Brak", app.Find("#passwordStrength").TextContent);
            Assert.NotNull(await Api.AuthenticateUser(new AuthorizeRequest { Username = PlainUser, Password = "Nowe-Haslo-2027" }));
        }

        [Fact]
        public async Task WrongOldPasswordShowsServerError()
        {
            await LogIn(PlainUser, PlainUserPassword);

            var app = FillForm("zle-haslo", "Nowe-Haslo-2027");

            app.WaitForAssertion(() => Assert.Contains("Obecne hasło jest nieprawidłowe", app.Find(".alert-warning").TextContent));
            // The server changes nothing when the old password is wrong, so the original password
            // must still sign in.
            Assert.NotNull(await Api.AuthenticateUser(new AuthorizeRequest { Username = PlainUser, Password = PlainUserPassword }));
        }
    }
}
