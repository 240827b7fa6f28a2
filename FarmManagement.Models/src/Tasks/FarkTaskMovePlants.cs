/*
 * Task action that moves plants to a target sector, with cold storage flags for the source and the
 * target.
 */
namespace FarmManagement.Models.Tasks
{
    public class FarkTaskMovePlants : FarmTaskAction
    {
        public bool FromColdStorage { get; set; }
        public bool ToColdStorage { get; set; }
        public string TargetSectorId { get; set; }
    }
}
