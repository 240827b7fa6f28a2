/*
 * Stored stock change for a plant source, with action, stock type, amount, date, actor and an
 * optional reference.
 */
using System;
using FarmManagement.Models.Plants;

namespace FarmManagement.Firebase.DbModels.Plants;

public class StockAction : FirebaseModel
{
    public StockActionType Action { get; set; }

    public StockType StockType { get; set; }

    public DateTime Date { get; set; }

    public int Amount { get; set; }

    public string ByPersonId { get; set; }

    public string PlantSourceId { get; set; }

    /// <summary>
    /// Says what kind of record ReferenceId points to.
    /// </summary>
    public StockActionReferenceType ReferenceType { get; set; }

    public string ReferenceId { get; set; }
}
