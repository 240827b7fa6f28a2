/*
 * Stored crop line of a plant order with an amount and a price.
 */
namespace FarmManagement.Firebase.DbModels.Plants;

public class PlantOrderCrop : FirebaseModel
{
    public string CropId { get; set; }

    public string CropVarietyId { get; set; }

    public int Amount { get; set; }

    public double Price { get; set; }
}
