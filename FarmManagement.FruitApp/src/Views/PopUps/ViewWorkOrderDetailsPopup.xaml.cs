/*
 * Shows a work order's details in a popup whose bindings and actions all live in the injected view
 * model. The page only forwards events: toolbar taps and per-person buttons call into the model,
 * and the two close handlers end the popup with false or true.
 */
using System;
using FarmManagement.Models;
using FarmManagement.FruitApp.ViewModels;
using FarmManagement.FruitApp.ViewModels.EditWork;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.Views.Pages;

namespace FarmManagement.Views.PopUps;

public partial class ViewWorkOrderDetailsPopup : AwaitablePopupPage
{
    public WorkOrderReadView WorkOrderInfo { get; set; }

    SectorFeedback SectorFeedback = new SectorFeedback();
    private readonly ViewWorkOrderDetailsPopupViewModel model;
    public ViewWorkOrderDetailsPopup(ViewWorkOrderDetailsPopupViewModel model)
    {
        InitializeComponent();
        // The same instance is the binding source and the target of every forwarded call.
        BindingContext = model;
        this.model = model;
        CloseWhenBackgroundIsClicked = false;
    }


    private void SaveButton_Tapped(object sender, EventArgs e)
    {

    }

    internal void SetInfo(WorkOrderEditResult workOrder)
    {
        model.SetInfo(workOrder);
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        Close(false);
    }

    private async void editRegistrations_clicked(object sender, EventArgs e)
    {
        var btn = sender as Button;
        if (btn != null)
        {
            // Each row's button inherits that row's person view model as its BindingContext; if
            // the cast fails, null is still passed on.
            var worker = btn.BindingContext as WorkOrderDetailsPersonViewModel;
            model.EditRegistrations(worker);
        }
    }


    private async void ToolbarOptions_Clicked(object? sender, EventArgs e)
    {
        await model.ShowWorkOrderOptions();
    }

    private async void ToolbarAddTeamKg_Clicked(object? sender, EventArgs e)
    {
        await model.AddTeamKg();
    }

    private async void delete_clicked(object sender, EventArgs e)
    {
        // Casts the sender directly, so this handler expects to be raised only by a Button.
        var worker = (sender as Button).BindingContext as WorkOrderDetailsPersonViewModel;
        await model.Delete(worker);
    }

    private void ButtonSave_Clicked(object sender, EventArgs e)
    {
        // Passes true, where Button_Clicked passes false, as the popup's result.
        Close(true);
    }
}
