// Stand-in for the portal's server: hosts the client, answers its API from data.json and writes its mail to the console.
using System;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using PortalKontrahentaShared.RequestModel;
using PortalKontrahentaShared.ResponseModel;

namespace PortalApi
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseStaticWebAssets();
            var signingKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(builder.Configuration["SigningKey"]));
            builder.Services.AddSingleton(PortalData.Load(Path.Combine(builder.Environment.ContentRootPath, builder.Configuration["DataFile"])));
            builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
            {
                options.MapInboundClaims = false;
                options.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    IssuerSigningKey = signingKey
                };
            });
            builder.Services.AddAuthorizationBuilder().AddPolicy("Invoices", policy => policy.RequireClaim("Perm1", "1"));

            var app = builder.Build();
            app.UseBlazorFrameworkFiles();
            app.UseStaticFiles();
            app.UseAuthentication();
            app.UseAuthorization();
            MapAccountApi(app.MapGroup("api"), signingKey);
            MapCustomerApi(app.MapGroup("api").RequireAuthorization());
            MapInvoiceApi(app.MapGroup("api/invoices").RequireAuthorization("Invoices"));
            app.MapFallbackToFile("index.html");
            app.Run();
        }

        private static void MapAccountApi(RouteGroupBuilder api, SymmetricSecurityKey signingKey)
        {
            api.MapPost("authenticate", (AuthorizeRequest request, PortalData data) =>
            {
                var user = data.FindUser(request.Username);
                if (user == null || user.Password != request.Password)
                    return Results.Unauthorized();
                var token = new JwtSecurityToken(
                    claims: new[]
                    {
                        new Claim("UserLogin", user.Login),
                        new Claim("UserCustomer", data.CustomerOf(user).Name),
                        new Claim("Perm1", user.InvoiceRight ? "1" : "0")
                    },
                    expires: DateTime.UtcNow.AddDays(30),
                    signingCredentials: new SigningCredentials(signingKey, SecurityAlgorithms.HmacSha256));
                return Results.Ok(new AuthorizeResponse { BearerToken = new JwtSecurityTokenHandler().WriteToken(token) });
            });

            api.MapPost("resetpassword", (PasswordResetRequest request, PortalData data, HttpRequest http) =>
            {
                var user = data.FindUser(request.Username);
                if (user == null)
                    return new PasswordResetResponse { Success = false, Message = "Nie znaleziono użytkownika o podanym loginie." };
                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                data.ResetTokens[token] = user.Login;
                Mail(user.Login, "Reset hasła w Strefie Klienta", $"Aby otrzymać nowe hasło, otwórz link: {http.Scheme}://{http.Host}{http.PathBase}/login/{token}");
                return new PasswordResetResponse { Success = true, Message = "Wysłaliśmy na Twój adres e-mail link do zresetowania hasła." };
            });

            api.MapPost("tokenresetpassword", (TokenResetRequest request, PortalData data) =>
            {
                if (request.PasswordToken == null || !data.ResetTokens.TryRemove(request.PasswordToken, out var login))
                    return new PasswordResetResponse { Success = false, Message = "Link do resetu hasła jest nieprawidłowy albo został już użyty." };
                var user = data.FindUser(login);
                user.Password = Convert.ToBase64String(RandomNumberGenerator.GetBytes(9));
                Mail(user.Login, "Nowe hasło do Strefy Klienta", "Twoje nowe hasło: " + user.Password);
                return new PasswordResetResponse { Success = true, Message = "Hasło zostało zresetowane, nowe hasło wysłaliśmy na Twój adres e-mail." };
            });
        }

        private static void MapCustomerApi(RouteGroupBuilder api)
        {
            api.MapPost("changepassword", (ChangePasswordRequest request, PortalData data, ClaimsPrincipal principal) =>
            {
                var user = CurrentUser(data, principal);
                if (user.Password != request.OldPassword)
                    return new PasswordResetResponse { Success = false, Message = "Obecne hasło jest nieprawidłowe." };
                user.Password = request.NewPassword;
                return new PasswordResetResponse { Success = true, Message = "Hasło zostało zmienione." };
            });

            api.MapGet("orders", (PortalData data, ClaimsPrincipal principal) => new OrderListResponse
            {
                Orders = data.OrdersOf(CurrentUser(data, principal))
                    .Select(o => new OrderListEntry { OrderId = o.Id, OrderDate = o.Date, ServiceObjectName = data.ObjectOf(o).Name })
                    .ToList()
            });

            api.MapGet("orders/{id:long}", (long id, PortalData data, ClaimsPrincipal principal) =>
            {
                var user = CurrentUser(data, principal);
                var order = data.OrdersOf(user).FirstOrDefault(o => o.Id == id);
                if (order == null)
                    return Results.NotFound();
                return Results.Ok(new OrderDetailsResponse
                {
                    ServiceObjectName = data.ObjectOf(order).Name,
                    OrderDate = order.Date,
                    WorkEntries = order.WorkEntries
                        .Select(w => new OrderDetailsWorkEntry { ActivityName = w.Activity, WasteCode = w.WasteCode, Ammount = w.Amount, UnitOfMeasure = w.Unit })
                        .ToList(),
                    InvoiceEntries = !user.InvoiceRight ? null : data.Invoices.Where(i => order.InvoiceIds.Contains(i.Id))
                        .Select(i => new OrderDetailsInvoiceEntry { InvoiceId = i.Id, InvoiceNumber = i.Number, InvoicePaymentStatus = i.PaymentStatus })
                        .ToList()
                });
            });

            api.MapGet("orders/{id:long}/protocol", (long id, PortalData data, ClaimsPrincipal principal) =>
            {
                var order = data.OrdersOf(CurrentUser(data, principal)).FirstOrDefault(o => o.Id == id);
                if (order == null)
                    return Results.NotFound();
                var lines = new[] { "Data realizacji: " + order.Date.ToString("dd-MM-yyyy"), "Obiekt: " + data.ObjectOf(order).Name, "Wykonane prace:" }
                    .Concat(order.WorkEntries.Select(w => $"{w.Activity}; {w.WasteCode}; {w.Amount:0.###} {w.Unit}"));
                return Results.Ok(new ProtocolResponse { ProtocolPdfData = order.HasProtocol ? PdfFile.Create($"Protokół zlecenia {order.Id}", lines) : null });
            });

            api.MapGet("serviceobjects", (PortalData data, ClaimsPrincipal principal) => new ServiceObjectListResponse
            {
                ServiceObjectList = data.ObjectsOf(CurrentUser(data, principal))
                    .Select(o => new ServiceObjectListEntry { ObjectId = o.Id, ObjectType = o.Type, ObjectName = o.Name, ObjectAddress = o.Address })
                    .ToList()
            });

            api.MapGet("serviceobjects/{id:long}/ekes", (long id, PortalData data, ClaimsPrincipal principal) =>
            {
                var user = CurrentUser(data, principal);
                var serviceObject = data.ObjectsOf(user).FirstOrDefault(o => o.Id == id);
                if (serviceObject == null)
                    return Results.NotFound();
                if (!serviceObject.HasEkes)
                    return Results.Ok(new EKESResponse { Message = $"Obiekt {serviceObject.Name} nie ma Elektronicznej Książki Eksploatacji Separatora." });
                var lines = new[] { "Obiekt: " + serviceObject.Name, "Adres: " + serviceObject.Address, "Eksploatacja:" }
                    .Concat(data.OrdersOf(user).Where(o => o.ObjectId == id).OrderBy(o => o.Date)
                        .SelectMany(o => o.WorkEntries.Select(w => $"{o.Date:dd-MM-yyyy}; zlecenie {o.Id}; {w.Activity}; {w.Amount:0.###} {w.Unit}")));
                return Results.Ok(new EKESResponse { EKESPdfData = PdfFile.Create("Elektroniczna Książka Eksploatacji Separatora", lines) });
            });

            api.MapPost("contact", (SendContactMessageRequest request, PortalData data, ClaimsPrincipal principal) =>
            {
                var user = CurrentUser(data, principal);
                Mail("biuro obsługi klienta", $"[{request.MessageType}] {request.MessageTitle}",
                    $"Od: {user.Login} ({data.CustomerOf(user).Name})\n{request.MessageContents}");
                return new SendContactMessageResponse { Success = true };
            });
        }

        private static void MapInvoiceApi(RouteGroupBuilder api)
        {
            api.MapGet("", (PortalData data, ClaimsPrincipal principal) => new InvoiceListResponse
            {
                Invoices = data.InvoicesOf(CurrentUser(data, principal)).Select(i => new InvoiceEntry
                {
                    InvoiceId = i.Id,
                    InvoiceNumber = i.Number,
                    InvoiceIssueDate = i.IssueDate,
                    InvoicePaymentDate = i.PaymentDate,
                    InvoicePaymentStatus = i.PaymentStatus,
                    OrderList = string.Join(", ", data.OrdersOf(i).Select(o => o.Id))
                }).ToList()
            });

            api.MapGet("{id:long}", (long id, PortalData data, ClaimsPrincipal principal) =>
            {
                var user = CurrentUser(data, principal);
                var invoice = data.InvoicesOf(user).FirstOrDefault(i => i.Id == id);
                if (invoice == null)
                    return Results.NotFound();
                var lines = new[]
                {
                    "Nabywca: " + data.CustomerOf(user).Name,
                    "Data wystawienia: " + invoice.IssueDate.ToString("dd-MM-yyyy"),
                    "Termin płatności: " + invoice.PaymentDate.ToString("dd-MM-yyyy"),
                    "Status płatności: " + invoice.PaymentStatus,
                    "Zlecenia: " + string.Join(", ", data.OrdersOf(invoice).Select(o => o.Id))
                };
                return Results.Ok(new InvoiceResponse { InvoicePdfData = PdfFile.Create("Faktura " + invoice.Number, lines) });
            });
        }

        private static User CurrentUser(PortalData data, ClaimsPrincipal principal) => data.FindUser(principal.FindFirstValue("UserLogin"));

        /// <summary>
        /// The stand-in sends no mail: it writes it to its console
        /// </summary>
        private static void Mail(string to, string subject, string body)
        {
            Console.WriteLine($"--- e-mail do: {to}\nTemat: {subject}\n{body}\n---");
        }
    }
}
