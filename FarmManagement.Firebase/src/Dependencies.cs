/*
 * Wires the Firebase-backed implementations into the dependency injection container, so the rest
 * of the program can ask for a service interface and receive one of these classes.
 * RegisterServices must run on the IServiceCollection before the provider is built. Every
 * registration is scoped, so one instance lives per scope and is shared by everything resolved in
 * that scope. Most entries map an interface to an implementation, but a few helpers are registered
 * by their own class and must be requested by that concrete type.
 */
using FarmManagement.Business.Interfaces;
using FarmManagement.Core;
using FarmManagement.Firebase.Auth;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.Services;
using FarmManagement.Firebase.Services.Plants;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Service.Interfaces.CloudDb.Plants;
using Microsoft.Extensions.DependencyInjection;

namespace FarmManagement.Firebase;

public static class Dependencies
{
    /// <summary>
    /// Each interface here has a single registration; a second AddScoped for the same interface
    /// would make a single-instance resolve return the later one.
    /// </summary>
    public static void RegisterServices(IServiceCollection services)
    {
        services.AddScoped<IServerTimeService, ServerTimeService>(); 
        services.AddScoped<FirebaseViewModelBuilder>();
        services.AddScoped<TokenHelper>();
        //Service DB:
        services.AddScoped<IPersonOnlineService, PersonDataService>();
        services.AddScoped<IErrorLogOnlineService, ErrorLogOnlineService>();
        services.AddScoped<IBusinessSettingsOnlineService, BusinessSettingsDataService>(); 
        services.AddScoped<IWorkOrderRegistrationOnlineService, WorkOrderRegistrationDataService>();
        services.AddScoped<IWorkOrderOnlineService, WorkOrderDataService>();
        services.AddScoped<IWorkOrderPersonOnlineService, WorkOrderPersonDataService>();
        services.AddScoped<IHarvestOrderOnlineService, HarvestOrderDataService>();
        services.AddScoped<IAccountOnlineService, AccountDataService>();
        services.AddScoped<ISectorStatisticService, SectorStatisticService>();
        services.AddScoped<ISyncStateDataService, SyncStateDataService>();
        services.AddScoped<ICropOnlineService, CropService>();
        services.AddScoped<ICropCycleOnlineService, CropCycleService>();
        services.AddScoped<IBoxOnlineService, BoxDataService>();
        //Auth service:
        services.AddScoped<ITenantSetupService, FirebaseTenantSetupHandler>();
        // Registered by its concrete type with no interface, so consumers inject
        // FirebaseDatabaseConnection itself; being scoped, its lazily built FirebaseClient is
        // cached once per scope and reused by the data services in that scope.
        services.AddScoped<FirebaseDatabaseConnection>();
        services.AddScoped<IAuthenticationService, FirebaseAuthenticationHandler>();
        services.AddScoped<IHarvestSectorOnlineService, HarvestSectorDataService>();
        services.AddScoped<IHarvestLocationOnlineService, HarvestLocationDataService>();
        services.AddScoped<IOnlineVersionLoader, RequiredVersionService>();
        //Plants:
        services.AddScoped<IRelationOnlineService, RelationOnlineService>();
        services.AddScoped<IPlantOrderOnlineService, PlantOrderOnlineService>();
        services.AddScoped<IOrderPalletOnlineService, OrderPalletOnlineService>();
        services.AddScoped<IPlantShippingActionOnlineService, PlantShippingActionOnlineService>();
        services.AddScoped<IPlantSourceOnlineService, PlantSourceOnlineService>();
        services.AddScoped<IStockActionOnlineService, StockActionOnlineService>();
    }
}
