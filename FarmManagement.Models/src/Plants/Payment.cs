/*
 * A payment amount on a date, held inside a plant order.
 */
namespace FarmManagement.Models.Plants
{
    public class Payment : CanBeSyncronized
    {
        public double Amount { get; set; }
        public DateTime Date { get; set; }
    }
}
