/*
 * Stored plant order for a relation, with crops and payments held inline as arrays.
 */
using System;
using FarmManagement.Models.Plants;

namespace FarmManagement.Firebase.DbModels.Plants;

public class PlantOrder : FirebaseModel
{
    public DateTime CreatedDate { get; set; }

    public DateTime DeliveryDate { get; set; }

    public PlantOrderCrop[] Crops { get; set; }

    public Payment[] Payments { get; set; }

    public string RelationId { get; set; }
}
