/*
 * Shows a popup for entering an emergency work order, with the view model handling loading and
 * saving. After the popup appears, the view model initializes asynchronously and the
 * registration-type picker is then synced to its selection. Save closes the popup with the view
 * model's result, and Cancel closes it with null.
 */
using System;

using FarmManagement.Core.Language;
using FarmManagement.FruitApp.ViewModels;
using FarmManagement.Models;
using FarmManagement.MauiShared.Extensions;
using Microsoft.Maui.ApplicationModel;

namespace FarmManagement.Views.PopUps.Work;

public partial class EmergencyNewWorkOrderPopup : AwaitablePopupPage
{
    private readonly EmergencyNewWorkOrderPopupViewModel emergencyNewWorkOrderPopupViewModel;

    public HarvestOrder HarvestOrder { get; internal set; }
    public string TeamLeaderId { get; set; }

    public EmergencyNewWorkOrderPopup(EmergencyNewWorkOrderPopupViewModel emergencyNewWorkOrderPopupViewModel)
    {
        this.InitializeComponent();

        this.BindingContext = emergencyNewWorkOrderPopupViewModel;

        this.CloseWhenBackgroundIsClicked = false;
        this.emergencyNewWorkOrderPopupViewModel = emergencyNewWorkOrderPopupViewModel;
    }

    internal void SetInitialValues(WorkOrder currentWorkOrder)
    {
        emergencyNewWorkOrderPopupViewModel.BaseWorkOrder = currentWorkOrder;
    }

    protected override void AfterShowAsync()
    {
        base.AfterShowAsync();

        // The continuation runs only if Initialize finishes without fault or cancellation, and it
        // may run off the UI thread, hence the main-thread dispatch.
        emergencyNewWorkOrderPopupViewModel.Initialize().ContinueWith((t) =>
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // IndexOf returns -1 when the selected value is not in the list, which leaves the
                // picker without a selection.
                this.registrationTypePicker.SelectedIndex = emergencyNewWorkOrderPopupViewModel.RegistrationTypes.IndexOf(emergencyNewWorkOrderPopupViewModel.UISelectedRegistrationType.Value);
            });
        }, TaskContinuationOptions.OnlyOnRanToCompletion);
    }

    private void AddSection_Tapped(object sender, EventArgs e)
    {
    }

    private async void SaveButton_Tapped(object sender, EventArgs e)
    {
        var result = await emergencyNewWorkOrderPopupViewModel.Save();

        this.Close(result);
    }

    private void CancelButton_Tapped(object sender, EventArgs e)
    {
        // Null tells the awaiting caller that nothing was saved.
        this.Close(null);
    }

    internal void EnableTeamPicker()
    {
        emergencyNewWorkOrderPopupViewModel.EnableTeamPicker();
    }
}
