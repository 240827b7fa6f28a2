/*
 * Shows a menu of actions for one person's work entry, and each button closes the popup with a
 * WorkOrderActionPopupResponse value for the caller to act on. Setting IsTeam or IsActive
 * recomputes which buttons are visible, and the view sees the change through bindings to this
 * page. When the popup appears, it loads the current account to decide whether the favourite
 * button adds or removes the favourite, so PersonId should be set before it is shown.
 */
using CommunityToolkit.Maui.Extensions;
using FarmManagement.Business.Data;
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.MauiShared.Extensions;

namespace FarmManagement.Views.PopUps.Work;

public partial class WorkOrderActionPopup : AwaitablePopupPage
{
    private readonly AccountDataHandler accountDataService;

    /// <summary>
    /// Stays false until the account loads, so a click before then returns MarkFavourite.
    /// </summary>
    private bool isFavourite;
    private bool isTeam;
    private bool isActive;

    public string PersonId { get; internal set; }
    public bool IsTeam
    {
        get => isTeam;
        set
        {
            isTeam = value;
            SetDependencies();
        }
    }

    public bool IsActive
    {
        get => isActive;
        internal set
        {
            isActive = value;
            SetDependencies();
        }
    }

    /// <summary>
    /// Team entries hide all four optional buttons, and Move and Finish also need an active entry;
    /// for example, IsTeam false and IsActive false shows Favourite and Vacation only.
    /// </summary>
    void SetDependencies()
    {
        ShowFavourite = !IsTeam;
        ShowMove = !IsTeam && IsActive;
        ShowFinish = !IsTeam && IsActive;
        ShowVacation = !IsTeam;
    }

    private bool showFavourite;
    public bool ShowFavourite
    {
        get => showFavourite;
        // Passing null signals that every property changed, so all bindings refresh.
        set { showFavourite = value; OnPropertyChanged(null); }
    }

    private bool showMove;
    public bool ShowMove
    {
        get => showMove;
        set { showMove = value; OnPropertyChanged(null); }
    }
    private bool showFinish;
    public bool ShowFinish
    {
        get => showFinish;
        set { showFinish = value; OnPropertyChanged(null); }
    }

    private bool showVacation;
    public bool ShowVacation
    {
        get => showVacation;
        set { showVacation = value; OnPropertyChanged(null); }
    }

    public WorkOrderActionPopup(AccountDataHandler accountDataService)
    {
        InitializeComponent();
        // Binding to the page itself lets the XAML read the Show* properties.
        BindingContext = this;
        Appearing += WorkOrderActionPopup_Appearing;
        this.accountDataService = accountDataService;
    }
	private async void WorkOrderActionPopup_Appearing(object sender, EventArgs e)
	{
		var dataResponse = await accountDataService.GetCurrent();
		// On a failed fetch, the button keeps the state it was given in the XAML.
		if (dataResponse.Success)
		{
			Account _account = dataResponse.Response;
			isFavourite = _account.Favourites.Contains(PersonId);
			if (isFavourite)
			{
				((FontImageSource)buttonFavourite.ImageSource).FontFamily = "materialbold";
				buttonFavourite.Text = "Remove favourite";
			}
			else
			{
				((FontImageSource)buttonFavourite.ImageSource).FontFamily = "materialregular";
				buttonFavourite.Text = "Make favourite";
			}
		}
	}

    private void buttonRegister_Clicked(object sender, EventArgs e)
    {
        Close(WorkOrderActionPopupResponse.Register);
    }

    private void buttonFavourite_Clicked(object sender, EventArgs e)
    {
        // The response depends on the favourite state read in the Appearing handler.
        Close(isFavourite ? WorkOrderActionPopupResponse.RemoveFavourite : WorkOrderActionPopupResponse.MarkFavourite);
    }

    private void ChangeSector_Clicked(object sender, EventArgs e)
    {
        Close(WorkOrderActionPopupResponse.ChangeSector);
    }

    private void ButtonFinish_Clicked(object sender, EventArgs e)
    {
        Close(WorkOrderActionPopupResponse.FinishWork);
	}

	private void ButtonVacation_Clicked(object sender, EventArgs e)
	{
		Close(WorkOrderActionPopupResponse.SetVacation);
	}

    private void Details_Clicked(object sender, EventArgs e)
    {
        Close(WorkOrderActionPopupResponse.Details);
    }
}
