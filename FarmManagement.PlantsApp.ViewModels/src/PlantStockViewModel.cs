/*
 * Adds a label made of the day-month-year date, a colon and the stock amount.
 */
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels;

public class PlantStockViewModel : StockAction
{
    public string DisplayName => $"{Date:dd-MM-yyyy}: {Amount}";
}
