/*
 * Stages of plant stock: mother blocks, sprouts and plants, numbered 0 to 2.
 */
namespace FarmManagement.Models.Plants
{
    public enum StockType
    {
        MotherBlocks = 0,
        Sprout = 1,
        Plant = 2
    }
}
