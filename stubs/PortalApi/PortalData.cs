// Stand-in for the company's back office: the portal's data, read from data.json, with the users' passwords and reset tokens kept in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace PortalApi
{
    public record Customer(long Id, string Name);

    public record ServiceObject(long Id, long CustomerId, string Type, string Name, string Address, bool HasEkes);

    public record WorkEntry(string Activity, string WasteCode, decimal Amount, string Unit);

    public record Order(long Id, DateTime Date, long ObjectId, bool HasProtocol, List<long> InvoiceIds, List<WorkEntry> WorkEntries);

    public record Invoice(long Id, string Number, DateTime IssueDate, DateTime PaymentDate, string PaymentStatus);

    public class User
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public long CustomerId { get; set; }
        public bool InvoiceRight { get; set; }
    }

    public class PortalData
    {
        public List<Customer> Customers { get; set; }
        public List<User> Users { get; set; }
        public List<ServiceObject> ServiceObjects { get; set; }
        public List<Order> Orders { get; set; }
        public List<Invoice> Invoices { get; set; }

        /// <summary>
        /// One-time password reset tokens and the logins they reset
        /// </summary>
        public ConcurrentDictionary<string, string> ResetTokens { get; } = new ConcurrentDictionary<string, string>();

        public static PortalData Load(string path)
        {
            return JsonSerializer.Deserialize<PortalData>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web));
        }

        public User FindUser(string login) => Users.FirstOrDefault(u => string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase));

        public Customer CustomerOf(User user) => Customers.First(c => c.Id == user.CustomerId);

        public ServiceObject ObjectOf(Order order) => ServiceObjects.First(o => o.Id == order.ObjectId);

        public IEnumerable<ServiceObject> ObjectsOf(User user) => ServiceObjects.Where(o => o.CustomerId == user.CustomerId);

        public IEnumerable<Order> OrdersOf(User user) => Orders.Where(o => ObjectOf(o).CustomerId == user.CustomerId);

        public IEnumerable<Invoice> InvoicesOf(User user)
        {
            var ids = OrdersOf(user).SelectMany(o => o.InvoiceIds).ToHashSet();
            return Invoices.Where(i => ids.Contains(i.Id));
        }

        public IEnumerable<Order> OrdersOf(Invoice invoice) => Orders.Where(o => o.InvoiceIds.Contains(invoice.Id));
    }
}
