/*
 * Weed removal task action that adds nothing beyond location and sector.
 */
namespace FarmManagement.Models.Tasks
{
    public class RemoveWeeds : FarmTaskAction
    {
    }
}
