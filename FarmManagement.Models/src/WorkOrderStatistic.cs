/*
 * Totals for a work order, from which KgPerHour is worked out again each time it is read.
 */
namespace FarmManagement.Models
{
    public class WorkOrderStatistic
    {
        public double? HoursWorked { get; set; }
        public double? TotalKg { get; set; }
        public double KgPerHour => CalculateKgPerHour();
        public int? PersonCount { get; set; }
        public double TeamKg { get; set; }
        public bool HasBadRegistrations { get; set; }

        private double CalculateKgPerHour()
        {
            double result = 0;

            // Any bad registration, or a missing TotalKg, gives 0.
            if (!HasBadRegistrations && TotalKg.HasValue)
            {
                var personDirectKg = TotalKg.GetValueOrDefault() - TeamKg;
                
                if (PersonCount > 0)
                {
                    // Team kilograms are shared out evenly: TotalKg 120, TeamKg 40 and 4 people
                    // give 80 + 10 = 90.
                    personDirectKg = personDirectKg + (TeamKg / PersonCount.GetValueOrDefault(1));
                }

                // Missing hours divide by 1; 90 kg over 6 hours gives 15.
                result = personDirectKg / (HoursWorked ?? 1);
            }

            // Zero hours gives NaN or infinity, which is reported as 0.
            if (double.IsNaN(result) || double.IsInfinity(result))
            {
                result = 0;
            }

            return result;
        }

    }
}
