/*
 * Registers the Fruit app's pages, popups and controls with dependency injection through the
 * shared RegisterPage, RegisterPopup and RegisterControl helpers, and MauiProgram calls it through
 * UseFruitApp. Most registrations pair a view with its view model, while a few popups and the
 * keyboard control are registered without one. Only two pages get shell route names, and these
 * strings must match the routes AppShell navigates to.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Markup;
using FarmManagement.Extensions;
using FarmManagement.MauiShared;
using FarmManagement.MauiShared.Popups;
using FarmManagement.Views;
using FarmManagement.Views.Controls;
using FarmManagement.Views.PopUps;
using FarmManagement.Views.PopUps.Work;
using FarmManagement.Views.Pages.Work;
using FarmManagement.Views.Pages;
using Microsoft.Extensions.DependencyInjection;
using Mopups.Hosting;
using FarmManagement.FruitApp.Views.PopUps;

namespace FarmManagement;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseFruitApp(this MauiAppBuilder builder)
    {
        RegisterPages(builder.Services);
        return builder;
    }

    private static void RegisterPages(IServiceCollection services)
    {
        // Scoped registration gives one AppShell per service scope instead of a new shell on every
        // resolve.
        services.AddScoped<AppShell>();
        // The synchronization, login and setup pages are registered without routes, so they are
        // shown by replacing the window's page rather than by shell navigation.
        services.RegisterPage<SynchronizationPage, SynchronizationPageViewModel>();
        services.RegisterPage<FarmManagement.MauiShared.Pages.LoginPage, FarmManagement.MauiShared.Pages.LoginPageViewModel>();
        services.RegisterPage<FarmManagement.MauiShared.Pages.SetupPage, FarmManagement.MauiShared.Pages.SetupPageViewModel>();

        // AppShell.GotoHome navigates to "///home/page", so renaming this route breaks the
        // navigation that runs each time the shell appears.
        services.RegisterPage<MainPage, MainPageViewModel>(routeName: "home/page");
        // MyWorkPage gets its own route; AppShell only places it in the work tab for field workers
        // who handle fruit.
        services.RegisterPage<MyWorkPage, MyWorkPageViewModel>("work/page");

        services.RegisterPopup<MyWorkPageDetails, MyWorkPageDetailsViewModel>();
        services.RegisterPopup<AddTeamMemberPopUp, AddTeamMemberPopUpViewModel>();
        services.RegisterPopup<WorkOrderConfigurationPopup, WorkOrderConfigurationPopupViewModel>();
        // WorkOrderActionPopup and SortingPreferencesPopup are registered without a view model
        // type.
        services.RegisterPopup<WorkOrderActionPopup>();
        services.RegisterPopup<SortingPreferencesPopup>();
        services.RegisterPopup<NewWorkOrderPopup, NewWorkOrderPopupViewModel>();
        // ListPickerPopup goes through RegisterControl, like the keyboard and time picker below,
        // rather than RegisterPopup.
        services.RegisterControl<ListPickerPopup, ListPickerPopupViewModel>();
        services.RegisterPopup<WorkEditRegistrationPopUp, WorkEditRegistrationPopUpViewModel>();
        services.RegisterPopup<WorkRegistrationPopUp, WorkRegistrationPopUpViewModel>();
        services.RegisterPopup<QuestionPopup, QuestionPopupViewModel>();
        services.RegisterPopup<NotifyPopup, NotifyPopupViewModel>();
        services.RegisterPopup<WorkOrderFeedbackPopup, WorkOrderFeedbackPopupViewModel>();
        services.RegisterPopup<ViewWorkOrderDetailsPopup, ViewWorkOrderDetailsPopupViewModel>();
        services.RegisterPopup<ViewWorkOrderPersonRegistrationsPopup,ViewWorkOrderPersonRegistrationsPopupViewModel>();
        services.RegisterPopup<EmergencyNewWorkOrderPopup, EmergencyNewWorkOrderPopupViewModel>();
        services.RegisterPopup<EmployeeVacationPopup, EmployeeVacationPopupViewModel>();

        services.RegisterControl<KeyboardPopup>();
        services.RegisterControl<TimePickerPopup, TimePickerPopupViewModel>();

    }

    /// <summary>
    /// For windows automation tree issues
    /// </summary>
    public static MauiAppBuilder UseWindowsAutomationTreeFix(this MauiAppBuilder builder)
    {
        return builder;
    }

}
