/*
 * Order list sent to the client, where each entry gives an order's id, its date and the name of
 * its service object.
 */
using System;
using System.Collections.Generic;

namespace PortalKontrahentaShared.ResponseModel
{
    public class OrderListResponse
    {
        public List<OrderListEntry> Orders { get; set; }
    }

    public class OrderListEntry
    {
        public long OrderId { get; set; }
        public DateTime OrderDate { get; set; }
        public string ServiceObjectName { get; set; }
    }
}
