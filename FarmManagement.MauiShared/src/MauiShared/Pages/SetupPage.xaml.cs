/*
 * The setup button runs the view model's Setup and raises OnSetupSuccess only on true. On failure
 * the page stays and shows the view model's Message.
 */
namespace FarmManagement.MauiShared.Pages;

public partial class SetupPage : ContentPage
{
    private readonly SetupPageViewModel model;

    public event EventHandler OnSetupSuccess;

    public SetupPage(SetupPageViewModel model)
    {
        InitializeComponent();
        BindingContext = model;
        this.model = model;
    }

    private async void buttonSetup_Clicked(object sender, EventArgs e)
    {
        if (await model.Setup())
        {
            OnSetupSuccess?.Invoke(this, EventArgs.Empty);
        }
    }
}
