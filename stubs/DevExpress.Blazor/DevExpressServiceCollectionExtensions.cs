// Stand-in for DevExpress's service registration: the stand-in components need no services.
using Microsoft.Extensions.DependencyInjection;

namespace DevExpress.Blazor
{
    public static class DevExpressServiceCollectionExtensions
    {
        public static IServiceCollection AddDevExpressBlazor(this IServiceCollection services) => services;
    }
}
