/*
 * Feedback on a sector: an amount of waste, a quality score and free-text remarks.
 */
namespace FarmManagement.Models
{
    public class SectorFeedback
    {
        public double AmountOfWaste { get; set; }
        public ScaleScore Quality { get; set; }
        public string Remarks { get; set; }
    }
}
