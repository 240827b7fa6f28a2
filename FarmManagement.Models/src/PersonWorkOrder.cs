/*
 * One person's time on a work order on a date, with kilograms, hours worked and score.
 */
namespace FarmManagement.Models
{

    public class PersonWorkOrder : CanBeSyncronized
    {
        public string PersonId { get; set; }
        public string WorkOrderId { get; set; }
        public DateTime Date { get; set; }
        public TimeSpan Start { get; set; }

        public TimeSpan End { get; set; }
        /// <summary>
        /// True once End is positive; the default zero End means not ended.
        /// </summary>
        public bool Ended => End > TimeSpan.Zero;
        public bool IsTeam { get; set; }
        public double Kg { get; set; }
        public double HoursWorked { get; set; }
        public double Score { get; set; }
    }
}
