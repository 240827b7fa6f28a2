/*
 * Backs a popup for editing a plant order. Initialize loads the relation list and copies the
 * order's delivery date and crops into editable observables. Edit, New and Delete then change the
 * crop list, and Save writes these values back into the same order object before passing it to the
 * order handler. Initialize must run before Save, because Save reads the order stored there. Crop
 * editing opens a nested crop popup created through the popup handler.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Business.Data;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Core;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models.Plants;
using FarmManagement.PlantsApp.ViewModels;

namespace FarmManagement.Plants.Views.Pages.Popups;

public class OrderEditPopupViewModel : BasicViewModel
{
    private readonly PlantOrderHandler orderHandler;
    private readonly RelationHandler relationHandler;
    private readonly IPopupHandler popupHandler;

    public RangeObservableCollection<Relation> Relations { get; set; } = new();
    public Observable<Relation> SelectedRelation { get; set; } = new();

    public Observable<DateTime> EditDeliveryDate { get; set; } = new();

    public RangeObservableCollection<PlantOrderCropViewModel> OrderPlants { get; set; } = new();

    /// <summary>
    /// The order under edit. Initialize stores it, and Save writes the edited values into it
    /// directly.
    /// </summary>
    private PlantOrderViewModel editItem;

    public OrderEditPopupViewModel(PlantOrderHandler orderHandler, RelationHandler relationHandler,
        IPopupHandler popupHandler)
    {
        IsLoaded = true;

        this.orderHandler = orderHandler;
        this.relationHandler = relationHandler;
        this.popupHandler = popupHandler;
    }

    internal async Task Initialize(PlantOrderViewModel orderModel)
    {
        editItem = orderModel;
        var response = await relationHandler.Get();

        if (response.Response != null)
        {
            Relations.Clear();
            // The " - " entry goes first, ahead of the fetched relations.
            Relations.Add(new Relation { Name = " - " });
            Relations.AddRange(response.Response);
            // FirstOrDefault yields null when no fetched relation has the order's RelationId, so
            // the selection is then empty, not the placeholder.
            SelectedRelation.Value = response.Response.FirstOrDefault(r => r.Id == orderModel.RelationId);
        }

        EditDeliveryDate.Value = editItem.DeliveryDate.Value;

        OrderPlants.AddRange(orderModel.OrderCrops);
    }

    internal async Task Save()
    {
        // An unset creation date (MinValue) gets the current local time on save.
        if (editItem.CreatedDate == DateTime.MinValue)
        {
            editItem.CreatedDate.Value = DateTime.Now;
        }

        editItem.DeliveryDate.Value = EditDeliveryDate.Value;

        editItem.RelationId = SelectedRelation.Value?.Id;

        // Crop additions and removals reach the order only here, when the array is rebuilt from
        // the popup's list.
        editItem.Crops = OrderPlants.Select(c => c.Model).ToArray();

        await orderHandler.Save(editItem);
    }

    internal async Task Edit(PlantOrderCropViewModel ctx)
    {
        var popup = popupHandler.CreatePopup<OrderEditCropPopup>();
        await popup.Initialize(ctx);
        await popup.ShowAsync<PlantOrderCropViewModel>();
    }

    /// <summary>
    /// Being async void, callers cannot await this method or observe its exceptions. The crop is
    /// appended only after the popup returns it.
    /// </summary>
    internal async void New()
    {
        var popup = popupHandler.CreatePopup<OrderEditCropPopup>();
        await popup.Initialize(new PlantOrderCropViewModel(new()));

        var plant = await popup.ShowAsync<PlantOrderCropViewModel>();
        OrderPlants.Add(plant);
    }

    internal void Delete(PlantOrderCropViewModel ctx)
    {
        OrderPlants.Remove(ctx);
    }
}
