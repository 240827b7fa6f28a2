/*
 * A stock movement of an amount of one stock type for a plant source, recording the person and
 * what it refers to.
 */
namespace FarmManagement.Models.Plants
{

    public class StockAction : CanBeSyncronized
    {
        public StockActionType Action { get; set; }
        public StockType StockType { get; set; }
        public DateTime Date { get; set; }
        public int Amount { get; set; }
        public string ByPersonId { get; set; }
        public string PlantSourceId { get; set; }
        public StockActionReferenceType ReferenceType { get; set; }
        public string ReferenceId { get; set; }

        /// <summary>
        /// Adds Add amounts and subtracts every other action type, ignoring stock type and the
        /// deleted flag. For example Add 100, Use 30 and Ship 20 give 50, and empty input gives 0.
        /// </summary>
        public static int CalculateStock(IEnumerable<StockAction> actions)
        {
            var add = actions.Where(s => s.Action == StockActionType.Add).Sum(s => s.Amount);
            var use = actions.Where(s => s.Action != StockActionType.Add).Sum(s => s.Amount);
            return add - use;
        }
    }
}
