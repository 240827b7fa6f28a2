/*
 * What a stock action's ReferenceId points to: nothing, a pallet or a sector.
 */
namespace FarmManagement.Models.Plants
{
    public enum StockActionReferenceType
    {
        None = 0,
        Pallet = 1,
        Sector = 2
    }
}
