/*
 * Invoice list sent to the client. Each entry carries an invoice's id, number, issue and payment
 * dates and payment status, with its orders given as a single string in OrderList.
 */
using System;
using System.Collections.Generic;

namespace PortalKontrahentaShared.ResponseModel
{
    public class InvoiceListResponse
    {
        public List<InvoiceEntry> Invoices { get; set; }
    }

    public class InvoiceEntry
    {
        public long InvoiceId { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTime InvoiceIssueDate { get; set; }
        public DateTime InvoicePaymentDate { get; set; }
        public string InvoicePaymentStatus { get; set; }
        public string OrderList { get; set; }
    }
}
