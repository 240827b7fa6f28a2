/*
 * Registers the plant app's pages, controls and popups with the dependency container, then hands
 * view model registration to the view model project's own extension. UsePlantApp runs both and
 * returns the same builder so it can sit in the startup chain. UseWindowsAutomationTreeFix returns
 * the builder as it is.
 */
using DocumentFormat.OpenXml.Office2013.Drawing.ChartStyle;
using FarmManagement.AppViewModels;
using FarmManagement.MauiShared;
using FarmManagement.Plants.Views.Pages;
using FarmManagement.Plants.Views.Pages.Popups;
using FarmManagement.Plants.Views.Pages.Support;
using FarmManagement.Extensions;

namespace FarmManagement.Plants;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UsePlantApp(this MauiAppBuilder builder)
    {
        // Pages are registered before the view models, and both happen before the container is
        // built in CreateMauiApp.
        RegisterPages(builder.Services);
        FarmManagement.PlantsApp.ViewModels.AppBuilderExtensions.UsePlantViewModels(builder.Services);

        return builder;
    }

    private static void RegisterPages(IServiceCollection services)
    {
        // One StyleColor instance is shared by every consumer for the app's lifetime.
        services.AddSingleton<StyleColor>();
        // AppShell is scoped, so each scope that resolves it gets its own shell instance.
        services.AddScoped<Views.AppShell>();

        // Each page is paired with its view model type and a string key.
        services.RegisterPage<Views.Pages.MainPage, Views.Pages.MainPageViewModel>("home/page");
        services.RegisterPage<Views.Pages.PlantPlanting, Views.Pages.PlantPlantingViewModel>("PlantPlanting/page");
        services.RegisterPage<Views.Pages.PlantStockSelectionPage, Views.Pages.PlantStockSelectionPageViewModel>("PlantStock/page");
        services.RegisterPage<Views.Pages.ShippingPage, Views.Pages.ShippingPageViewModel>("plantshipping/page");

        services.RegisterControl<PlantSourceControl>();
        services.RegisterControl<PlantAmountCalculator>();

        // Each popup is registered together with its own view model type.
        services.RegisterPopup<StockPopup, StockPopupViewModel>();
        services.RegisterPopup<EditPalletPopup, EditPalletPopupViewModel>();
        services.RegisterPopup<PlantSourceEdit, PlantSourceEditViewModel>();
        services.RegisterPopup<OrderPaymentPopup, OrderPaymentPopupViewModel>();
        services.RegisterPopup<OrderEditPopup, OrderEditPopupViewModel>();
        services.RegisterPopup<OrderEditCropPopup, OrderEditCropPopupViewModel>();
        services.RegisterPopup<EditRelationPopup, EditRelationPopupViewModel>();
    }

    public static MauiAppBuilder UseWindowsAutomationTreeFix(this MauiAppBuilder builder)
    {
        return builder;
    }
}
