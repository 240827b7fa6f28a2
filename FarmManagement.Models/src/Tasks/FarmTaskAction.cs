/*
 * Base for task actions, giving each one a location Id and a sector Id.
 */
namespace FarmManagement.Models.Tasks
{
    public class FarmTaskAction
    {
        public string LocationId { get; set; }
        public string SectorId { get; set; }
    }
}
