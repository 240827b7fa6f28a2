/*
 * A task with its type, its action details, its creation, start and completion times, and who
 * finished it.
 */
namespace FarmManagement.Models.Tasks
{
    public class FarmTask : CanBeSyncronized
    {
        public FarmTaskActionType TaskType { get; set; }
        public FarmTaskAction Action { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime StartedOn { get; set; }
        public DateTime CompletedOn { get; set; }
        public string FinishedBy { get; set; }
    }
}
