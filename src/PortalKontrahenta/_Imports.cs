using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;

using Microsoft.AspNetCore.Components.Web;


using PortalKontrahenta.Shared;

using Microsoft.JSInterop;
using System.Net.Http;
using Shared.Entity;
using PortalKontrahenta.Authentication;
using DevExpress.Blazor;
using DevExpress.Blazor.Configuration;
using PortalKontrahenta.DataAccess;

namespace PortalKontrahenta
{
    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}
