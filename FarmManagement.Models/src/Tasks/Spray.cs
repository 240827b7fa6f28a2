/*
 * Spray task action that names a product and carries instructions.
 */
namespace FarmManagement.Models.Tasks
{
    public class Spray : FarmTaskAction
    {
        public string ProductId { get; set; }
        public string Instructions { get; set; }
    }
}
