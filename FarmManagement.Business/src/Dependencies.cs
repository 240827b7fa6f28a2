/*
 * Registers the business layer's handlers, engines, spreadsheet reader and generator, and
 * authentication services in the dependency injection container. Every registration is scoped, so
 * all consumers within one scope share one instance of each type, and separate scopes each get
 * their own. Most types are registered as themselves and are requested by class. A few are bound
 * to an interface, and consumers ask for that interface instead.
 */
using FarmManagement.Business.Auth;
using FarmManagement.Business.Data;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Business.Helpers;
using FarmManagement.Business.Synchronisation;
using FarmManagement.Core;
using FarmManagement.ExcelSheetGenerator;
using FarmManagement.Service.Interfaces.Authentication;
using Microsoft.Extensions.DependencyInjection;

namespace FarmManagement.Business
{
    public static class Dependencies
    {
        /// <summary>
        /// Must be called before the service provider is built, since registrations added
        /// afterwards are not seen by that provider.
        /// </summary>
        public static void RegisterServices(IServiceCollection services)
        {
            services.AddScoped<PlantShippingHandler>();
            services.AddScoped<RelationHandler>();
            services.AddScoped<PlantOrderPalletHandler>();
            services.AddScoped<PlantOrderHandler>();
            services.AddScoped<StockActionHandler>();
            services.AddScoped<PlantSourceHandler>();
            // Consumers resolve the spreadsheet builder and reader through ISheetGenerator and
            // ISheetReader, not through their concrete classes.
            services.AddScoped<ISheetGenerator, SpreadSheetBuilder>();
            services.AddScoped<ISheetReader, SpreadSheetReader>();
            services.AddScoped<ErrorLogHandler>();
            services.AddScoped<CropHandler>();
            services.AddScoped<CropCycleHandler>();
            services.AddScoped<BoxHandler>();
            services.AddScoped<HarvestOrderHandler>();
            services.AddScoped<HarvestLocationHandler>();
            services.AddScoped<HarvestSectorHandler>();
            services.AddScoped<SetupHandler>();
            services.AddScoped<WorkOrderStatisticsBuilder>();
            services.AddScoped<SynchronizationEngine>();
            services.AddScoped<FruitDataSynchronizationHandler>();
            services.AddScoped<InitializationEngine>();
            services.AddScoped<AccountDataHandler>();
            // The authentication handler is reachable only through its interface, while
            // AuthenticationEngine is resolved by its class.
            services.AddScoped<IAuthenticationHandler, AuthenticationHandler>();
            services.AddScoped<AuthenticationEngine>();
            services.AddScoped<BusinessSettingsHandler>();
            services.AddScoped<PersonDataHandler>();

            services.AddScoped<WorkOrderHandler>();
            services.AddScoped<WorkProcessor>();
            services.AddScoped<WorkOrderPersonHandler>();
            services.AddScoped<WorkOrderRegistrationHandler>();

            services.AddScoped<RegistrationExportFormatter>();
        }
    }
}
