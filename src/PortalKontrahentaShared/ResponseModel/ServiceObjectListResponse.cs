/*
 * List of service objects sent to the client, each entry holding the object's id, type, name and
 * address as plain fields.
 */
using System.Collections.Generic;

namespace PortalKontrahentaShared.ResponseModel
{
    public class ServiceObjectListResponse
    {
        public List<ServiceObjectListEntry> ServiceObjectList { get; set; }
    }

    public class ServiceObjectListEntry
    {
        public long ObjectId { get; set; }
        public string ObjectType { get; set; }
        public string ObjectName { get; set; }
        public string ObjectAddress { get; set; }
    }
}
