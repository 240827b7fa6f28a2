/*
 * Seven actions that a popup can return for one work order.
 */
namespace FarmManagement.Views.PopUps.Work
{
    public enum WorkOrderActionPopupResponse
    {
        Register,
        ChangeSector,
        MarkFavourite,
        RemoveFavourite,
        FinishWork,
        SetVacation,
        Details
    }
}
