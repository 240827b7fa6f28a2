/*
 * Two box usage kinds, fruit or plants, stored as 0 and 1.
 */
namespace FarmManagement.Models
{
    public enum BoxUsageType
    {
        Fruit = 0,
        Plants = 1
    }
}
