/*
 * Kinds of crop event: only None and Pesticide exist, as 0 and 1.
 */
namespace FarmManagement.Models
{
    public enum CropEventType
    {
        None = 0,
        Pesticide = 1
    }
}
