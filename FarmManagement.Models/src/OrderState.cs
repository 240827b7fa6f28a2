/*
 * Order lifecycle states: open, archived or deleted, numbered 0 to 2.
 */
namespace FarmManagement.Models
{
    public enum OrderState
    {
        Open = 0,
        Archived = 1,
        Deleted = 2
    }
}
