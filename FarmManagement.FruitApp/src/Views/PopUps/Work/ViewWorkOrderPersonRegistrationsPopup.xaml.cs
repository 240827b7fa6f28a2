/*
 * Shows a person's registrations on a work order and lets the user select, edit, add or move them
 * to another work order, with each action handed to the injected view model. The page binds to
 * that view model, and callers await SetInfo to load it. Confirming closes the popup with the view
 * model's changes.
 */
using FarmManagement.Business.Interfaces;
using FarmManagement.Core;
using FarmManagement.Core.Language;
using FarmManagement.Extensions;
using FarmManagement.FruitApp.ViewModels;
using FarmManagement.FruitApp.ViewModels.EditWork;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.Models;
using FarmManagement.Views.Controls;
using FarmManagement.Views.Pages;
using Microsoft.Maui.Graphics;
using System.Threading.Tasks;

namespace FarmManagement.Views.PopUps.Work;

public partial class ViewWorkOrderPersonRegistrationsPopup : AwaitablePopupPage
{
    private readonly ViewWorkOrderPersonRegistrationsPopupViewModel model;
    private readonly IPopupHandler popupHandler;

    public WorkOrderReadView WorkOrderInfo { get; set; }

    public ViewWorkOrderPersonRegistrationsPopup(ViewWorkOrderPersonRegistrationsPopupViewModel model,IPopupHandler popupHandler)
    {
        InitializeComponent();
        BindingContext = model;
        this.model = model;
        this.popupHandler = popupHandler;
        // Tapping outside the popup does not dismiss it.
        CloseWhenBackgroundIsClicked = false;
    }
    private void SaveButton_Tapped(object sender, EventArgs e)
    {
        
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        WorkOrderPersonEditResult changesMade = await model.GetChanges();
        // A null result leaves the popup open.
        if (changesMade is not null)
        {
            Close(changesMade);
        }
    }

    internal async Task SetInfo(PersonWorkOrder personWorkOrder, string person,string sector)
    {
        await model.SetInfo(personWorkOrder, person, sector);
    }

    private async void Edit_Clicked(object sender, EventArgs e)
    {
        // Each row's binding context is its selectable wrapper, so the tapped row's registration
        // is the one edited.
        SelectableItemViewModel<Registration> ctx = (sender as Button).BindingContext as SelectableItemViewModel<Registration>;
        
        await model.EditRegistration(ctx.Item);
    }

    private async void Button_ChangeSector(object sender, EventArgs e)
    {
        ListPickerPopup listPopup = popupHandler.CreatePopup<ListPickerPopup>();
        IEnumerable<KeyValuePair<string, string>> possibleWorkOrders = await model.GetPossibleWorkOrders();
        // The selected count goes into the picker title; for example, three checked rows put 3
        // into the format string.
        int selectedRegistrationCount = model.Registrations.Count(r => r.Selected);
        listPopup.Initialize(string.Format(Strings.WorkRegistration_MoveNumberOfRegistrationsWithFormat, selectedRegistrationCount), possibleWorkOrders);
        var targetWorkOrderId = await listPopup.ShowAsync<string>();

        await model.MoveSelectionToOrder(targetWorkOrderId);

    }

    private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        SelectableItemViewModel<Registration> ctx = ((CheckBox)sender).BindingContext as SelectableItemViewModel<Registration>;


        // The matching entry is found in the view model's list by registration Id, and its flag is
        // flipped instead of being read from the event arguments.
        SelectableItemViewModel<Registration> itemToToggle = 
            model.Registrations.FirstOrDefault( r => r.Item.Id == ctx.Item.Id);
        
        itemToToggle.Selected = !itemToToggle.Selected;
        
        // Runs after the flag changes, so the view model sees the new selection.
        model.SelectionChanged();
    }

    private async void Button_AddRegistration(object sender, EventArgs e)
    {
        await model.AddRegistration();
    }
}
