/*
 * A variety with its own Id and deleted flag that does not derive from CanBeSyncronized.
 */
namespace FarmManagement.Models
{
    public class CropVariety
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public BoxType DefaultBox { get; set; }
        public bool IsDeleted { get; set; }
    }
}
