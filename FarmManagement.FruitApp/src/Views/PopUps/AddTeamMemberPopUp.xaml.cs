/*
 * Lets the user search for people and toggle which ones to pick in a popup, then returns the
 * picked people when it closes. Text edits and both checkbox toggles restart one shared 500 ms
 * timer, so the view model's Search runs once input pauses, and once more right after the popup
 * shows. Apply closes with the view model's selection; Cancel closes with an empty array.
 */
using FarmManagement.Core.Integration;
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.MauiShared.Extensions;
using System.Timers;

namespace FarmManagement.Views.PopUps;

public partial class AddTeamMemberPopUp : AwaitablePopupPage
{
    private readonly System.Timers.Timer searchTimer;
    private readonly AddTeamMemberPopUpViewModel model;

    public AddTeamMemberPopUp(AddTeamMemberPopUpViewModel model)
    {
        InitializeComponent();
        this.BindingContext = model;

        this.model = model;

        this.txtSearch.TextChanged += TxtSearch_TextChanged;

        searchTimer = new System.Timers.Timer(500);
        searchTimer.Elapsed += SearchTimer_Elapsed;
        checkSearchLocalOnly.CheckedChanged += CheckSearchLocalOnly_CheckedChanged;
        checkShowInactive.CheckedChanged += CheckShowInactive_CheckedChanged;
    }

    private void CheckShowInactive_CheckedChanged(object? sender, CheckedChangedEventArgs e)
    {
        searchTimer.Stop();
        searchTimer.Start();
    }

    private void CheckSearchLocalOnly_CheckedChanged(object? sender, CheckedChangedEventArgs e)
    {
        searchTimer.Stop();
        searchTimer.Start();
    }

    private void SearchTimer_Elapsed(object? sender, ElapsedEventArgs e)
    {
        // AutoReset stays at its default of true, so stopping here keeps one pause from re-running
        // Search every 500 ms.
        searchTimer.Stop();
        model.Search(txtSearch.Text, checkSearchLocalOnly.IsChecked, checkShowInactive.IsChecked);
    }

    private void TxtSearch_TextChanged(object? sender, TextChangedEventArgs e)
    {
        // Stop then Start restarts the countdown: typing "abc" quickly gives one search, 500 ms
        // after the "c".
        searchTimer.Stop();
        searchTimer.Start();
    }

    protected override void AfterShowAsync()
    {
        this.Dispatcher.Dispatch(() =>
        {
            model.Search(txtSearch.Text, checkSearchLocalOnly.IsChecked, checkShowInactive.IsChecked);
        });
    }

    private void btnApply_Clicked(object sender, EventArgs e)
    {
        var selection = model.GetSelection();
        Close(selection);
    }

    private void btnCancel_Clicked(object sender, EventArgs e)
    {
        Close(Array.Empty<Person>());
    }

    private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        if ((sender as Grid)?.BindingContext is SelectionViewModel<Person> person)
        {
            // Rows whose binding context is not a person selection are ignored.
            person.Selected = !person.Selected;
        }
    }
}
