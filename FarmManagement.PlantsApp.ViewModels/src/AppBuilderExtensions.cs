/*
 * Registers the plant view model builders with scoped lifetime, one instance per scope, and
 * returns the collection for chaining.
 */
using FarmManagement.PlantsApp.ViewModels.Builders;
using Microsoft.Extensions.DependencyInjection;

namespace FarmManagement.PlantsApp.ViewModels;

public static class AppBuilderExtensions
{
    public static IServiceCollection UsePlantViewModels(this IServiceCollection services)
    {
        services.AddScoped<StockActionViewModelBuilder>();
        services.AddScoped<PlantSourceViewModelBuilder>();
        services.AddScoped<PlantStockViewModelBuilder>();
        services.AddScoped<OrderPalletViewModelBuilder>();
        services.AddScoped<PlantOrderViewModelBuilder>();
        services.AddScoped<PlantShippingActionViewModelBuilder>();
        services.AddScoped<ViewModelBuilder>();
        return services;
    }
}
