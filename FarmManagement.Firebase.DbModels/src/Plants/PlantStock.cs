/*
 * Stored stock amount and potential for one plant source and stock type.
 */
using FarmManagement.Models.Plants;

namespace FarmManagement.Firebase.DbModels.Plants;

public class PlantStock : FirebaseModel
{
    public StockType StockType { get; set; }

    public string PlantSourceId { get; set; }

    public int Amount { get; set; }

    public int Potential { get; set; }
}
