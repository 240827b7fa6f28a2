/*
 * Contract for a crop event: a description, a moment and an event type.
 */
namespace FarmManagement.Models
{
    public interface ICropEvent
    {
        string Description { get; set; }
        DateTime DateTime { get; set; }
        CropEventType Type { get; set; }
    }
}
