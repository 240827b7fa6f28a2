/*
 * Shows a yes/no question popup that closes with true from the yes button and false from the no
 * button. The page binds to the view model it is given and keeps it, so SetInfo changes the bound
 * title and question in place.
 */
using CommunityToolkit.Maui.Views;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.Core.Language;

namespace FarmManagement.MauiShared.Popups;

public partial class QuestionPopup : AwaitablePopupPage
{
    private readonly QuestionPopupViewModel viewModel;
    public QuestionPopup(QuestionPopupViewModel viewModel)
	{
		InitializeComponent();
        BindingContext = viewModel;

        //Close popup on background click
        CloseWhenBackgroundIsClicked = true;

        this.viewModel = viewModel;
    }

    private void buttonYes_Tapped(object sender, EventArgs e)
    {
        
        Close(true);
    }

    private void buttonNo_Tapped(object sender, EventArgs e)
    {
        Close(false);
    }

    internal void SetInfo(string title, string message)
    {
        viewModel.Title = title;
        viewModel.Question = message;
    }
}

public class QuestionPopupViewModel : FarmManagement.AppViewModels.BasicViewModel
{
    private string question;

    public string Question
    {
        get { return question; }
        set
        {
            question = value;
            // Raising the change lets the bound page show a question set after binding, as SetInfo
            // does.
            OnPropertyChanged(nameof(Question));
        }
    }

    public QuestionPopupViewModel()
    {
    }
}
