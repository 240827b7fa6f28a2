/*
 * One sector's hourly average for a given day, stored as a synchronizable record.
 */
namespace FarmManagement.Models
{
    public class SectorStatistics : CanBeSyncronized
    {
        public DateTime Day { get; set; }
        public double HourlyAverage { get; set; }
        public string SectorId { get; set; }
    }
}
