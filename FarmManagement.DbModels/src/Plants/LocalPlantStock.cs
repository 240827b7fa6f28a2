/*
 * SQLite row holding the amount and the potential of one stock type for one plant source.
 */
using FarmManagement.Models.Plants;
using SQLite;

namespace FarmManagement.DbModels.Plants;

[Table("PlantStockTable")]
public class LocalPlantStock : SyncLocalDbItem
{
    public StockType StockType { get; set; }
    public string PlantSourceId { get; set; } = null!;
    public int Amount { get; set; }
    public int Potential { get; set; }
}
