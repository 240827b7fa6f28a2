/*
 * A vacation of a number of days for one person, beginning on a start date.
 */
namespace FarmManagement.Models
{
    public class PersonVacation : CanBeSyncronized
    {
        public string PersonId { get; set; }
        public DateTime StartDate { get; set; }
        public int Days { get; set; }
    }
}
