/*
 * Shows a status text; SetActivity posts the change through the page's Dispatcher, so callers need
 * not be on the UI thread.
 */
namespace FarmManagement.MauiShared.Pages;

public partial class LoadingPage : ContentPage
{
    public LoadingPage()
    {
        InitializeComponent();
    }

    public void SetActivity(string message)
    {
        Dispatcher.Dispatch(() => activityLabel.Text = message);
    }
}
