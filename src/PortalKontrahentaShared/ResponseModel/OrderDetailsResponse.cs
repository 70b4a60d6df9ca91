/*
 * Reply to GetOrderDetails. It holds one order's service object and date, the work done as lines
 * of quantity with a unit, and the invoices for that order with their payment status. Either list
 * is null if the JSON leaves it out.
 */
using System;
using System.Collections.Generic;

namespace PortalKontrahentaShared.ResponseModel
{
    public class OrderDetailsResponse
    {
        public string ServiceObjectName { get; set; }
        public DateTime OrderDate { get; set; }
        public List<OrderDetailsWorkEntry> WorkEntries { get; set; }
        public List<OrderDetailsInvoiceEntry> InvoiceEntries { get; set; }
    }

    public class OrderDetailsWorkEntry
    {
        public string ActivityName { get; set; }
        public string WasteCode { get; set; }
        public decimal Ammount { get; set; }
        public string UnitOfMeasure { get; set; }
    }

    public class OrderDetailsInvoiceEntry
    {
        /// <summary>
        /// The same identifier that GetInvoice takes.
        /// </summary>
        public long InvoiceId { get; set; }
        public string InvoiceNumber { get; set; }
        public string InvoicePaymentStatus { get; set; }
    }
}
