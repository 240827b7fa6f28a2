/*
 * A pallet with its creation time, its order Id and a shipment Id.
 */
namespace FarmManagement.Models.Plants
{

    public class OrderPallet : CanBeSyncronized
    {
        public DateTime Created { get; set; }
        public string OrderId { get; set; }
        public string ShipmentId { get; set; }
    }
}
