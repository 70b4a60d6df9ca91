/*
 * Checks the service objects page: rows sorted by name, saving an object's EKES as a PDF, and the
 * server's message in a modal for an object without one. OpenObjects logs in and waits for all
 * three rows before returning them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AngleSharp.Dom;
using Bunit;
using Xunit;

namespace PortalKontrahenta.Tests
{
    public class ServiceObjectTests : PortalTestContext
    {
        private async Task<(IRenderedComponent<App>, IReadOnlyList<IElement>)> OpenObjects()
        {
            await LogIn(InvoiceUser, InvoiceUserPassword);
            var app = Open("serviceobjects");
            return (app, app.WaitForElements("tbody tr", 3));
        }

        [Fact]
        public async Task ServiceObjectsAreListedByName()
        {
            var (_, rows) = await OpenObjects();

            // The second cell holds the name, and it is trimmed because the cell text can include
            // whitespace around it.
            Assert.Equal(new[] { "Osadnik OS-2 Kielce", "Separator SR-1 Kielce", "Separator ST-3 Busko" }, rows.Select(r => r.Children[1].TextContent.Trim()));
        }

        [Fact]
        public async Task EkesDownloadsAsPdf()
        {
            var (app, rows) = await OpenObjects();

            // After sorting, row one is Separator SR-1 Kielce, and its file name is the object
            // name followed by _EKES.pdf.
            rows[1].QuerySelector("a").Click();

            Assert.Equal("Separator SR-1 Kielce_EKES.pdf", SavedPdf(app));
        }

        [Fact]
        public async Task ObjectWithoutEkesShowsServerMessage()
        {
            var (app, rows) = await OpenObjects();

            rows[0].QuerySelector("a").Click();

            app.WaitForAssertion(() => Assert.Contains("Osadnik OS-2 Kielce nie ma Elektronicznej Książki Eksploatacji Separatora", app.Find(".modal-body").TextContent));
            // The modal's button closes it, and the wait passes only once no .modal element
            // remains.
            app.Find(".modal-body button").Click();
            app.WaitForAssertion(() => Assert.Empty(app.FindAll(".modal")));
        }
    }
}
