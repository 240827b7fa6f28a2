/*
 * Stored pallet belonging to an order, linked to a shipment.
 */
using System;

namespace FarmManagement.Firebase.DbModels.Plants;

public class OrderPallet : FirebaseModel
{
    public DateTime Created { get; set; }

    public string OrderId { get; set; }

    public string ShipmentId { get; set; }
}
