/*
 * Sends the contact form as a signed-in user and checks the mail that the server writes for it.
 */
using System.Threading.Tasks;
using Bunit;
using Xunit;

namespace PortalKontrahenta.Tests
{
    public class ContactTests : PortalTestContext
    {
        [Fact]
        public async Task ContactMessageIsSent()
        {
            await LogIn(PlainUser, PlainUserPassword);
            var app = Open("contact");
            app.WaitForElement("#Type").Change("Reklamacja");
            app.Find("#Subject").Change("Termin odbioru");
            app.Find("#Message").Change("Proszę o kontakt.");

            var mail = await MailDuring(() =>
            {
                app.Find("form").Submit();
                app.WaitForAssertion(() => Assert.Contains("Dziękujemy, Twoja wiadomość została wysłana!", app.Markup));
                return Task.CompletedTask;
            });

            // The server builds the subject as [type] title from the form's Type and Subject
            // fields.
            Assert.Contains("[Reklamacja] Termin odbioru", mail);
        }
    }
}
