/*
 * A named relation record with a single IsSelf flag beside the sync fields.
 */
namespace FarmManagement.Models.Plants
{
    public class Relation : CanBeSyncronized
    {
        public string Name { get; set; }
        public bool IsSelf { get; set; }
    }
}
