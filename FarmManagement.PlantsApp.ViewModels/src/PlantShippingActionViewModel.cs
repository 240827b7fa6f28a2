/*
 * Adds to a shipping action a Model property holding a separate PlantShippingAction.
 */
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels;

public class PlantShippingActionViewModel : PlantShippingAction
{
    public PlantShippingAction Model { get; set; }
}
