/*
 * A crop with its default box and varieties; the variety list starts empty, not null.
 */
namespace FarmManagement.Models
{

    public class CropType : CanBeSyncronized
    {
        public string Name { get; set; }
        public string DefaultBoxId { get; set; }
        public List<CropVariety> CropVarieties { get; set; } = new List<CropVariety>();
    }
}
