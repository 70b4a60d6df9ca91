/*
 * Drives the whole rendered App against the in-process server to check the invoices page:
 * filtering by payment status, saving an invoice as a PDF, and hiding invoices from a user without
 * the invoice right. Each test logs in before Open renders the route.
 */
using System.Linq;
using System.Threading.Tasks;
using Bunit;
using Xunit;

namespace PortalKontrahenta.Tests
{
    public class InvoiceTests : PortalTestContext
    {
        [Fact]
        public async Task InvoicesAreFilteredByPaymentStatus()
        {
            await LogIn(InvoiceUser, InvoiceUserPassword);
            var app = Open("invoices");
            // Waiting for all six rows first means the later count of two is a filtered result,
            // not a list still loading.
            app.WaitForElements("tbody tr", 6);

            var select = app.WaitForElement("thead select");
            // The empty first option leaves the list unfiltered.
            Assert.Equal(new[] { "", "Nieopłacona", "Opłacona" }, select.QuerySelectorAll("option").Select(o => o.TextContent));
            select.Change("Nieopłacona");

            // Filtering re-renders asynchronously, so the count is retried until it settles.
            app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("tbody tr").Count));
            Assert.All(app.FindAll("tbody tr"), row => Assert.Contains("Nieopłacona", row.TextContent));
        }

        [Fact]
        public async Task InvoiceDownloadsAsPdf()
        {
            await LogIn(InvoiceUser, InvoiceUserPassword);
            var app = Open("invoices");

            app.WaitForElements("tbody tr", 6)[0].QuerySelector("a").Click();

            // The file name is built from the invoice number, with its slashes kept.
            Assert.Equal("faktura_FV/2026/02/014.pdf", SavedPdf(app));
        }

        [Fact]
        public async Task WithoutInvoiceRightInvoicesAreHidden()
        {
            await LogIn(PlainUser, PlainUserPassword);

            var app = Open("invoices");

            app.WaitForAssertion(() => Assert.Contains("Prawdopodobnie nie masz uprawnień", app.Find(".modal-body").TextContent));
            Assert.DoesNotContain("FAKTURY", app.Find("#menu").TextContent);
            Navigation.NavigateTo("orders/1001");
            // Waiting for the order page to load keeps the absence check below from passing on an
            // empty page.
            app.WaitForElement("#Obiekt");
            Assert.DoesNotContain("Faktury", app.Markup);
        }
    }
}
