/*
 * Code-behind for a popup that edits a work order's configuration, including its list of breaks.
 * One view model is both the page's binding context and the target of every handler, so the XAML
 * and the handlers share its state. Saving first awaits the view model's preparation and then
 * closes the popup with a true result.
 */
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.MauiShared.Extensions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System;

namespace FarmManagement.Views.PopUps;

public partial class WorkOrderConfigurationPopup : AwaitablePopupPage
{
    private readonly WorkOrderConfigurationPopupViewModel workOrderConfigurationPopupViewModel;

    public WorkOrderConfigurationPopup(WorkOrderConfigurationPopupViewModel workOrderConfigurationPopupViewModel)
    {
        InitializeComponent();
        // Set before the field so the XAML bindings resolve against this view model.
        this.BindingContext = workOrderConfigurationPopupViewModel;
        this.workOrderConfigurationPopupViewModel = workOrderConfigurationPopupViewModel;
    }

    private async void SaveButton_Clicked(object sender, EventArgs e)
    {
        await workOrderConfigurationPopupViewModel.PrepareForSave();
        // Runs only after PrepareForSave has finished, so the popup never closes with unprepared
        // state.
        Close(true);
    }

    internal void SetInfo(WorkOrder order, string description)
    {
        workOrderConfigurationPopupViewModel.SetInfo(order, description);
    }

    private void AddBreak_Clicked(object sender, EventArgs e)
    {
        workOrderConfigurationPopupViewModel.AddBreak();
    }

    private void RemoveBreak_Clicked(object sender, EventArgs e)
    {
        // The clicked button carries its break as binding context; any other sender or context is
        // ignored.
        if(sender is Button { BindingContext: WorkOrderBreak workOrderBreak })
        {
            workOrderConfigurationPopupViewModel.RemoveBreak(workOrderBreak);
        }
    }
}
