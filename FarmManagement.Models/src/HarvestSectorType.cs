/*
 * Marks a sector as fruit or plants, numbered 0 and 1 like BoxUsageType.
 */
namespace FarmManagement.Models
{
    public enum HarvestSectorType
    {
        Fruit = 0,
        Plants = 1
    }
}
