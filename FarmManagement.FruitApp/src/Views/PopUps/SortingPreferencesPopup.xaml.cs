/*
 * Popup for choosing a sort order by radio button: it checks the button matching SortBy before
 * showing, and each newly checked button's Value is written back to SortBy.
 */
using FarmManagement.Core.Language;
using FarmManagement.MauiShared.Extensions;
using Microsoft.Maui.Controls;

namespace FarmManagement.Views.PopUps;

public partial class SortingPreferencesPopup : AwaitablePopupPage
{
    public string SortBy { get; set; }

    public SortingPreferencesPopup()
    {
        InitializeComponent();
        this.CloseWhenBackgroundIsClicked = true;
    }

    protected override void BeforeShowAsync()
    {
        base.BeforeShowAsync();
        // Any other value, including null, falls back to the number button.
        if (SortBy == "Name")
        {
            name.IsChecked = true;
        }
        else
        {
            number.IsChecked = true;
        }
    }

    private void sortByChanged(object sender, CheckedChangedEventArgs e)
    {
        // Unchecking a button also raises this event; the IsChecked test ignores that one.
        if (sender is RadioButton radio && radio.IsChecked)
        {
            SortBy = radio.Value as string;
        }
    }
}
