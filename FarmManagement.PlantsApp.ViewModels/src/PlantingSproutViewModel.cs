/*
 * Stock action carrying display names for its source, completing person and sector, plus the
 * underlying StockAction as Original.
 */
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels;

public class PlantingSproutViewModel : StockAction
{
    public string PlantSourceName { get; set; }
    public string CompletedByName { get; set; }
    public string SectorName { get; set; }
    public StockAction Original { get; set; }
}
