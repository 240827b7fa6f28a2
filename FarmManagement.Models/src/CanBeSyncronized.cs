/*
 * Shared base for records that sync: an Id, sync and deleted flags, a timestamp and who changed
 * it.
 */
namespace FarmManagement.Models
{
    public class CanBeSyncronized
    {
        public string Id { get; set; }

        public bool IsSynchronized { get; set; }
        public bool IsDeleted { get; set; }
        public long Timestamp { get; set; }
        public string ChangedBy { get; set; }
    }
}
