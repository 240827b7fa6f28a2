/*
 * Shows a vacation-entry popup bound to its view model, stretched to the current shell page's
 * width. Tapping yes closes the popup, passing the model's Date and Days as a tuple result.
 */
using CommunityToolkit.Maui.Behaviors;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.MauiShared.Resources.Icons;
using Mopups.Pages;

namespace FarmManagement.Views.PopUps;

public partial class EmployeeVacationPopup : AwaitablePopupPage
{
    private FarmManagement.FruitApp.Views.PopUps.EmployeeVacationPopupViewModel model;
    /// <summary>
    /// Reads and writes straight through to the view model, so the bound view shows the value.
    /// </summary>
    public string PersonDescription { get => model.PersonDescription; set => model.PersonDescription = value; }

    public EmployeeVacationPopup(FarmManagement.FruitApp.Views.PopUps.EmployeeVacationPopupViewModel model)
    {
        InitializeComponent();
        BindingContext = model;
        this.model = model;

        // Both width and minimum width are set so the popup content spans the page.
        Content.WidthRequest = Shell.Current.CurrentPage.Width;
        Content.MinimumWidthRequest = Shell.Current.CurrentPage.Width;
    }

    private void Button_Ok_Clicked(object sender, EventArgs e)
    {
    }

    private void buttonYes_Tapped(object sender, EventArgs e)
    {
        // Hands the entered date and number of days back as the popup's result.
        Close((model.Date, model.Days));
    }
}
