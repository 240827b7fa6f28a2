/*
 * Registers ApplicationViewState as scoped, so each dependency injection scope shares one
 * instance.
 */
using FarmManagement.Models.Core;
using Microsoft.Extensions.DependencyInjection;

namespace FarmManagement.Models
{

    public static class Dependencies
    {
        public static void RegisterServices(IServiceCollection services)
        {
            services.AddScoped<ApplicationViewState>();
        }
    }
}
