/*
 * Stored plant shipment to a relation listing pallet ids, with a ship date.
 */
using System;

namespace FarmManagement.Firebase.DbModels.Plants;

public class PlantShippingAction : FirebaseModel
{
    /// <summary>
    /// pallet id's
    /// </summary>
    public string[] Pallets { get; set; }

    public string RelationId { get; set; }

    public DateTime ShippedDate { get; set; }

    public string Cmr { get; set; }
}
