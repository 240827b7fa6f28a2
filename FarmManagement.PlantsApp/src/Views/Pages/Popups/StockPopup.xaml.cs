/*
 * Popup code-behind that binds to a stock view model, hands it the initial actions and routes save
 * and delete clicks to it; the close button only closes the popup.
 */
using FarmManagement.MauiShared.Extensions;

namespace FarmManagement.Plants.Views.Pages.Popups;

public partial class StockPopup : AwaitablePopupPage
{
    private StockPopupViewModel model;
    public StockPopup(StockPopupViewModel model)
    {
        InitializeComponent();
        BindingContext = model;
        // Kept so the click handlers reach the same model instance the XAML binds to.
        this.model = model;
    }

    protected override void AfterShowAsync()
    {

    }

    internal void Initialize(IEnumerable<Models.Plants.StockAction> stockActions, Models.Plants.StockType type, string plantSourceId)
    {
        model.Initialize(stockActions,type, plantSourceId);
    }

    private async void Save_new_clicked(object sender, EventArgs e)
    {
        await model.SaveNew();
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        Close();
    }

    private async void Button_Delete_Clicked(object sender, EventArgs e)
    {
        Button b = sender as Button;
        // The action to delete is the clicked button's binding context.
        await model.Delete((Models.Plants.StockAction)b.BindingContext);
    }
}
