/*
 * Code-behind for a payment popup: the constructor binds the injected view model as the page's
 * BindingContext, Initialize passes it a PlantOrderViewModel, and the edit, delete and save
 * buttons hand the tapped button's PaymentViewModel to it, while the new button asks it for a new
 * payment and close calls Close(null).
 */
using FarmManagement.MauiShared.Extensions;
using FarmManagement.Plants.Views.Pages.Popups;
using FarmManagement.PlantsApp.ViewModels;

namespace FarmManagement.Plants.Views.Pages.Popups;

public partial class OrderPaymentPopup : AwaitablePopupPage
{
    OrderPaymentPopupViewModel model;

    public OrderPaymentPopup(OrderPaymentPopupViewModel model)
    {
        InitializeComponent();
        BindingContext = model;
        this.model = model;
    }

    protected override void AfterShowAsync()
    {

    }

    internal void Initialize(PlantOrderViewModel order)
    {
        model.Initialize(order);
    }

    void edit_clicked(object sender, EventArgs e)
    {
        // The button's BindingContext is taken as the payment it acts on; a context of another
        // type makes this cast throw InvalidCastException.
        var payment = (PaymentViewModel)(sender as Button).BindingContext;
        model.Edit(payment);
    }

    void delete_clicked(object sender, EventArgs e)
    {
        var payment = (PaymentViewModel)(sender as Button).BindingContext;
        model.Delete(payment);
    }

    void save_clicked(object sender, EventArgs e)
    {
        var payment = (PaymentViewModel)(sender as Button).BindingContext;
        model.Save(payment);
    }

    private void Save_new_clicked(object sender, EventArgs e)
    {
        model.New();
    }

    void close_clicked(object sender, EventArgs e)
    {
        Close(null);
    }
}
