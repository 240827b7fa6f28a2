/*
 * A value type pairing a crop Id with a variety Id.
 */
namespace FarmManagement.Models.Plants
{
    public struct CropIdentifier
    {
        public string CropId { get; set; }
        public string CropVarietyId { get; set; }
    }
}
