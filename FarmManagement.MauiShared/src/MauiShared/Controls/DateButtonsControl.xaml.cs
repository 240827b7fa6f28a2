using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models.Core;

namespace FarmManagement.MauiShared.Controls;

/// <summary>
/// Shows the app's active date (ApplicationViewState.ActiveDate) with buttons for the day before
/// and after; a changed date becomes the active date and is reported through DaySelected.
/// </summary>
public partial class DateButtonsControl : ContentView
{
    public event EventHandler<DateTime> DaySelected;

    public Observable<bool> EnableButtons { get; } = new Observable<bool>() { Value = true };

    private bool initializing;

    public DateButtonsControl()
    {
        InitializeComponent();
        Content.BindingContext = this;
    }

    public void Initialize()
    {
        initializing = true;
        datePicker.Date = AppCore.Get<ApplicationViewState>().ActiveDate;
        initializing = false;
    }

    public void PickDate()
    {
        datePicker.Focus();
    }

    private void buttonPrevious_Clicked(object sender, EventArgs e)
    {
        datePicker.Date = datePicker.Date?.AddDays(-1);
    }

    private void buttonNext_Clicked(object sender, EventArgs e)
    {
        datePicker.Date = datePicker.Date?.AddDays(1);
    }

    private void datePicker_DateSelected(object sender, DateChangedEventArgs e)
    {
        if (initializing || e.NewDate == null) return;
        AppCore.Get<ApplicationViewState>().SetActiveDate(e.NewDate.Value);
        DaySelected?.Invoke(this, e.NewDate.Value);
    }
}
