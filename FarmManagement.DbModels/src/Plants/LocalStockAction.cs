/*
 * SQLite row for one stock action on a plant source, holding the action and stock type, the date,
 * the amount and an optional person.
 */
using System;
using SQLite;

namespace FarmManagement.DbModels.Plants;

[Table("StockActionTable")]
public class LocalStockAction : SyncLocalDbItem
{
    public FarmManagement.Models.Plants.StockActionType Action { get; set; }
    public FarmManagement.Models.Plants.StockType StockType { get; set; }
    public DateTime Date { get; set; }
    public int Amount { get; set; }
    public string? ByPersonId { get; set; }
    public string PlantSourceId { get; set; } = null!;
    /// <summary>
    /// ReferenceType and ReferenceId are stored side by side, and ReferenceId may be null.
    /// </summary>
    public FarmManagement.Models.Plants.StockActionReferenceType ReferenceType { get; set; }
    public string? ReferenceId { get; set; }
}
