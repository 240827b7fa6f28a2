/*
 * Sets the application culture, then lets each project layer register its own services into the
 * given collection, and returns that collection so registration calls can be chained.
 */
using FarmManagement.Core.Language;
using Microsoft.Extensions.DependencyInjection;

namespace FarmManagement.Dependencies;

public static class ServiceConfiguration
{
    public static IServiceCollection UseFarmManagementServices(this IServiceCollection services)
    {
        // Culture is set before any layer registers its services.
        Config.SetCulture();

        RegisterServices(services);

        return services;
    }

    private static void RegisterServices(IServiceCollection services)
    {
        // If two layers add the same service type, a single resolve returns the one registered
        // later here.
        Firebase.Dependencies.RegisterServices(services);
        LocalDb.Dependencies.RegisterServices(services);
        Business.Dependencies.RegisterServices(services);
        Core.Dependencies.RegisterServices(services);
        Models.Dependencies.RegisterServices(services);
    }
}
