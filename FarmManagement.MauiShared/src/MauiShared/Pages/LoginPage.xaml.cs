/*
 * The login button runs the view model's Login and raises OnLoginSuccess only when it returns
 * true. On failure the page stays, showing the view model's Message.
 */
namespace FarmManagement.MauiShared.Pages;

public partial class LoginPage : ContentPage
{
    private readonly LoginPageViewModel model;

    public event EventHandler OnLoginSuccess;

    public LoginPage(LoginPageViewModel model)
    {
        InitializeComponent();
        BindingContext = model;
        this.model = model;
    }

    private async void buttonLogin_Clicked(object sender, EventArgs e)
    {
        if (await model.Login())
        {
            OnLoginSuccess?.Invoke(this, EventArgs.Empty);
        }
    }
}
