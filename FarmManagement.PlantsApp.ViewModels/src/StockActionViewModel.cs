/*
 * Stock action with display names for its plant source and completing person.
 */
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels;

public class StockActionViewModel : StockAction
{
    public string PlantSourceName { get; set; }
    public string CompletedByName { get; set; }
}
