/*
 * Ties a crop and variety to a sector between a start and an end date, with a list of events and
 * the plant source used.
 */
namespace FarmManagement.Models
{

    public class CropCycle : CanBeSyncronized
    {
        public string CropId { get; set; }
        public string CropVarietyId { get; set; }
        public string SectorId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<ICropEvent> Events { get; set; }
        public string PlantSourceId { get; set; }
    }
}
