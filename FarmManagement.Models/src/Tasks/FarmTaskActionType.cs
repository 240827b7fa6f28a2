/*
 * Task kinds matching the three FarmTaskAction subclasses, numbered 0 to 2.
 */
namespace FarmManagement.Models.Tasks
{
    public enum FarmTaskActionType
    {
        FarkTaskMovePlants = 0,
        Spray = 1,
        RemoveWeeds = 2
    }
}
