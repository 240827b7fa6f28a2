/*
 * Stock action kinds; in CalculateStock only Add raises stock and every other kind lowers it.
 */
namespace FarmManagement.Models.Plants
{
    public enum StockActionType
    {
        Add = 0,
        Use = 1,
        Destroy = 2,
        Ship = 3,
        ChangeToAnotherStockType = 4
    }
}
