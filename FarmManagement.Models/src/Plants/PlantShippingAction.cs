/*
 * A shipment to a relation on a date, listing pallet Ids and carrying a Cmr value.
 */
namespace FarmManagement.Models.Plants
{

    public class PlantShippingAction : CanBeSyncronized
    {
        public string[] Pallets { get; set; }
        public string RelationId { get; set; }
        public DateTime ShippedDate { get; set; }
        public string Cmr { get; set; }
    }
}
