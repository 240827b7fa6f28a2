/*
 * Stored planting of an amount from a plant source into a sector, with creator and time.
 */
using System;

namespace FarmManagement.Firebase.DbModels.Plants;

public class PlantingYield : FirebaseModel
{
    public string TargetSectorId { get; set; }

    public DateTime Created { get; set; }

    public string PlantSourceId { get; set; }

    public int Amount { get; set; }

    public string ByPersonId { get; set; }
}
