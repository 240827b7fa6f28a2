/*
 * An order from a relation with a delivery date; the crops and payments arrays start empty rather
 * than null.
 */
namespace FarmManagement.Models.Plants
{

    public class PlantOrder : CanBeSyncronized
    {
        public DateTime CreatedDate { get; set; }
        public DateTime DeliveryDate { get; set; }
        public string RelationId { get; set; }
        public PlantOrderCrop[] Crops { get; set; } = [];
        public Payment[] Payments { get; set; } = [];
    }
}
