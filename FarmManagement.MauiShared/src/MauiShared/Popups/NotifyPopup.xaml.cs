/*
 * Shows a one-button notice popup: the constructor binds the given view model, SetInfo writes the
 * title and message into that same instance, and tapping the yes button closes the popup with
 * true.
 */
using CommunityToolkit.Maui.Views;
using FarmManagement.MauiShared.Extensions;

namespace FarmManagement.MauiShared.Popups;

public partial class NotifyPopup : AwaitablePopupPage
{
    private readonly NotifyPopupViewModel viewModel;
    public NotifyPopup(NotifyPopupViewModel viewModel)
	{
		InitializeComponent();
        BindingContext = viewModel;

        //Close popup on background click
        CloseWhenBackgroundIsClicked = true;

        // Kept so SetInfo changes the same object the page is bound to.
        this.viewModel = viewModel;
    }

    private void buttonYes_Tapped(object sender, EventArgs e)
    {
        Close(true);
    }

    internal void SetInfo(string title, string message)
    {
        viewModel.Title = title;
        viewModel.Question = message;
    }
}

public class NotifyPopupViewModel : FarmManagement.AppViewModels.BasicViewModel
{
    private string question;

    public string Question
    {
        get { return question; }
        set
        {
            question = value;
            OnPropertyChanged(nameof(Question));
        }
    }

    public NotifyPopupViewModel()
    {
    }
}
