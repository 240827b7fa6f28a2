/*
 * A named plant source for a crop variety, with an origin relation, a number and a parent source
 * Id.
 */
namespace FarmManagement.Models.Plants
{

    public class PlantSource : CanBeSyncronized
    {
        public string Name { get; set; }
        public int MBNumber { get; set; }
        public string OriginRelationId { get; set; }
        public string CropId { get; set; }
        public string CropVarietyId { get; set; }
        public string ParentId { get; set; }
    }
}
