/*
 * One crop line of a plant order, with its amount and price.
 */
namespace FarmManagement.Models.Plants
{
    public class PlantOrderCrop
    {
        public CropIdentifier Crop { get; set; }
        public int Amount { get; set; }
        public double Price { get; set; }
    }
}
