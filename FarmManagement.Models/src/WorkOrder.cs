/*
 * A team work order for a date and sector, with its leader, box, registration type, breaks,
 * statistics and feedback. WorkOrderBreak works out from clock times whether a break is active
 * now.
 */
namespace FarmManagement.Models
{

    public class WorkOrder : CanBeSyncronized
    {
        public DateTime Created { get; set; }
        public DateTime Date { get; set; }
        public bool Open { get; set; }
        public TimeSpan Started { get; set; }
        public TimeSpan Stopped { get; set; }
        public string AssignedLeaderId { get; set; }
        public string AssignedLeaderPersonId { get; set; }
        [Obsolete] public string HarvestOrderId { get; set; }
        public string BoxId { get; set; }

        /// <summary>
        /// Breaks and Statistics start non-null, so callers can add to them or read them without
        /// null checks.
        /// </summary>
        public List<WorkOrderBreak> Breaks { get; set; } = new List<WorkOrderBreak>();
        public string SectorId { get; set; }
        public RegistrationType RegistrationType { get; set; }
        public WorkOrderStatistic Statistics { get; set; } = new WorkOrderStatistic();
        public SectorFeedback SectorFeedback { get; set; }
        public string CropCycleId { get; set; }
    }

    public class WorkOrderBreak
    {
        public TimeSpan Start { get; set; }
        public TimeSpan End { get; set; }
        /// <summary>
        /// Compares only the time of day: a break is active when Start has passed and End is zero
        /// (unset) or still ahead, so a 10:00 to 10:15 break is active at 10:05.
        /// </summary>
        public bool IsActive => Start < DateTime.Now.TimeOfDay && (End == TimeSpan.Zero || End > DateTime.Now.TimeOfDay);
    }
}
