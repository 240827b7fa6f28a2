/*
 * Editing view of a PlantOrder whose date properties are observables that hide the base ones and
 * push every change down into the inherited fields.
 */
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels;

public class PlantOrderViewModel : PlantOrder
{
    public new Observable<DateTime> CreatedDate { get; set; } = new();
    public new Observable<DateTime> DeliveryDate { get; set; } = new();

    public List<PlantOrderCropViewModel> OrderCrops { get; set; } = new();
    public List<PaymentViewModel> OrderPayments { get; set; } = new();

    /// <summary>
    /// Sums Amount times Price over the inherited Crops; for example 10 at 2.5 and 4 at 1.0 give
    /// 29.
    /// </summary>
    public double TotalPrice => Crops.Sum(c => c.Amount * c.Price);

    public string DisplayName => $"{DeliveryDate.Value:dd-MM-yyyy} ({Crops.Sum(c => c.Amount)})";

    public PlantOrderViewModel()
    {
        // The order is saved as its PlantOrder fields, so edits go through to them.
        CreatedDate.Changed += (s, e) => base.CreatedDate = CreatedDate.Value;
        DeliveryDate.Changed += (s, e) => base.DeliveryDate = DeliveryDate.Value;
    }
}
