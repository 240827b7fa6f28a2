/*
 * Registers the local database services with the dependency injection container, all as scoped, so
 * each scope gets its own SQLite connection, view model builder and data services. Each interface
 * maps to one implementation class, and services resolved in one scope share that scope's
 * DatabaseConnection.
 */
using FarmManagement.DbModels.Builder;
using FarmManagement.LocalDb.Services;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.LocalDb;
using Microsoft.Extensions.DependencyInjection;

namespace FarmManagement.LocalDb
{
    public static class Dependencies
    {
        public static void RegisterServices(IServiceCollection services)
        {
            // DatabaseConnection's constructor creates the data directory and opens the
            // connection, so it resolves only when IAppPreferences is also registered.
            services.AddScoped<DatabaseConnection>();
            // AccountDataService and WorkOrderPersonDataService take this builder in their
            // constructors, so it must be registered for them to resolve.
            services.AddScoped<SqlLiteViewModelBuilder>();
            services.AddScoped<ISessionDataService, UserSessionDataService>();
            services.AddScoped<IAccountDataService, AccountDataService>();
            services.AddScoped<IBoxDataService, BoxDataService>();
            services.AddScoped<IBusinessSettingsDataService, BusinessSettingsDataService>();
            services.AddScoped<ICropCycleDataService, CropCycleDataService>();
            services.AddScoped<ICropDataService, CropDataService>();
            services.AddScoped<IErrorLogDataService, ErrorLogDataService>();
            services.AddScoped<IHarvestLocationDataService, HarvestLocationDataService>();
            services.AddScoped<IHarvestOrderDataService, HarvestOrderDataService>();
            services.AddScoped<IPersonDataService, PersonDataService>();
            services.AddScoped<IPersonVacationDataService, PersonVacationDataService>();
            services.AddScoped<ISectorDataService, SectorDataService>();
            services.AddScoped<IWorkOrderDataService, WorkOrderDataService>();
            services.AddScoped<IWorkOrderPersonDataService, WorkOrderPersonDataService>();
            // Unlike the other pairs, the interface and class names differ here.
            services.AddScoped<IRegistrationDataService, WorkOrderRegistrationDataService>();
            services.AddScoped<IRelationDataService, RelationDataService>();
            services.AddScoped<IPlantSourceDataService, PlantSourceDataService>();
            services.AddScoped<IPlantOrderDataService, PlantOrderDataService>();
            services.AddScoped<IOrderPalletDataService, OrderPalletDataService>();
            services.AddScoped<IPlantShippingActionDataService, PlantShippingActionDataService>();
            services.AddScoped<IStockActionDataService, StockActionDataService>();
        }
    }
}
