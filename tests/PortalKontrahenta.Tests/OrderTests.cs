/*
 * Checks the order pages as the invoice user: the paged list, an order's details, the error text
 * for a malformed id or another customer's order, and PDF downloads of a protocol and an invoice.
 * OpenOrder logs in, opens orders/{id} and waits for the #Obiekt element, so every test that uses
 * it starts from a loaded detail page.
 */
using System.Linq;
using System.Threading.Tasks;
using Bunit;
using Xunit;

namespace PortalKontrahenta.Tests
{
    public class OrderTests : PortalTestContext
    {
        private async Task<IRenderedComponent<App>> OpenOrder(string id)
        {
            await LogIn(InvoiceUser, InvoiceUserPassword);
            var app = Open("orders/" + id);
            app.WaitForElement("#Obiekt");
            return app;
        }

        [Fact]
        public async Task OrdersAreListedNewestFirstTenAPage()
        {
            await LogIn(InvoiceUser, InvoiceUserPassword);
            var app = Open("orders");

            var rows = app.WaitForElements("tbody tr", 10);
            // Newest first puts order 1012 in the top row.
            Assert.Equal("orders/1012", rows[0].QuerySelector("a").GetAttribute("href"));
            // The page link at index 1 leads to a page holding only the two oldest orders, 1002
            // and 1001, because each page holds ten rows.
            app.FindAll(".page-link")[1].Click();
            app.WaitForAssertion(() => Assert.Equal(new[] { "1002", "1001" }, app.FindAll("tbody tr a").Select(a => a.TextContent)));
        }

        [Fact]
        public async Task OrderShowsObjectDateAndWork()
        {
            var app = await OpenOrder("1001");

            Assert.Equal("Separator SR-1 Kielce", app.Find("#Obiekt").TextContent);
            // The date is shown as day-month-year separated by dashes.
            Assert.Equal("12-01-2026", app.Find("#Data").TextContent);
            app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("tbody tr").Count));
            Assert.Contains("Opróżnienie separatora", app.Find("tbody").TextContent);
        }

        /// <summary>
        /// A non-numeric id is rejected by the page itself, while 2001 is a well-formed id that the
        /// server does not return for this user.
        /// </summary>
        [Theory]
        [InlineData("orders/abc", "Niepoprawny identyfikator zlecenia")]
        [InlineData("orders/2001", "Nie udało się pobrać szczegółów zlecenia")]
        public async Task OrderShowsErrorForBadIdOrAnotherCustomersOrder(string uri, string error)
        {
            await LogIn(InvoiceUser, InvoiceUserPassword);

            var app = Open(uri);

            app.WaitForAssertion(() => Assert.Equal(error, app.Find("p.lead").TextContent));
        }

        [Fact]
        public async Task ProtocolDownloadsAsPdf()
        {
            var app = await OpenOrder("1001");

            // The last link on the detail page is the protocol download.
            app.FindAll("a").Last().Click();

            Assert.Equal("protocol_1001.pdf", SavedPdf(app));
        }

        [Fact]
        public async Task MissingProtocolShowsError()
        {
            // Order 1003 has no protocol, so the click shows a warning instead of a saved file.
            var app = await OpenOrder("1003");

            app.FindAll("a").Last().Click();

            app.WaitForAssertion(() => Assert.Equal("Nie udało się pobrać protokołu tego zlecenia.", app.Find(".alert-warning").TextContent));
        }

        [Fact]
        public async Task OrderInvoiceDownloadsAsPdf()
        {
            var app = await OpenOrder("1001");

            app.Find("li.list-group-item a").Click();

            // This is the same file name as the invoice list gives, because both links name the
            // file after the invoice number.
            Assert.Equal("faktura_FV/2026/02/014.pdf", SavedPdf(app));
        }
    }
}
