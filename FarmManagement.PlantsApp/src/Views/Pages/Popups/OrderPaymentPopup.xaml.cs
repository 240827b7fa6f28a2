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
        var t = (PaymentViewModel)(sender as Button).BindingContext;
        model.Edit(t);
    }

    void delete_clicked(object sender, EventArgs e)
    {
        var t = (PaymentViewModel)(sender as Button).BindingContext;
        model.Delete(t);
    }

    void save_clicked(object sender, EventArgs e)
    {
        var t = (PaymentViewModel)(sender as Button).BindingContext;
        model.Save(t);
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
