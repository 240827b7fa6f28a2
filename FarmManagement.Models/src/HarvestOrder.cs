/*
 * An order to harvest a target amount of one crop variety on a day, with its box, registration
 * type and state.
 */
namespace FarmManagement.Models
{
    public class HarvestOrder : CanBeSyncronized
    {
        public int TargetAmount { get; set; }
        public OrderState State { get; set; }
        public DateTime Day { get; set; }
        public string CropId { get; set; }

        public string BoxId { get; set; }
        public RegistrationType RegistrationType { get; set; }
        public string VarietyId { get; set; }
    }
}
