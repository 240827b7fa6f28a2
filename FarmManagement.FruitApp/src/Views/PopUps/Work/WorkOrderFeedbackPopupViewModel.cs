/*
 * Holds the editable text, save flag and keyboard state for a work-order feedback popup, plus the
 * sector feedback it concerns; CanSave tracks whether Waste has text.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models;

namespace FarmManagement.Views.PopUps.Work;

public class WorkOrderFeedbackPopupViewModel : BasicViewModel
{
    public Observable<string> Waste { get; set; } = new Observable<string>();
    public Observable<string> Remarks { get; set; } = new Observable<string>();
    public Observable<bool> CanSave { get; set; } = new Observable<bool>();
    public Observable<bool> KeyboardIsClosed { get; set; } = new Observable<bool> { Value = true };

    public WorkOrderFeedbackPopupViewModel()
    {
        // CanSave is recomputed on every Waste change: "3" gives true, while empty or null gives
        // false. Remarks never affects it.
        Waste.PropertyChanged += (_, _) => CanSave.Value = !string.IsNullOrEmpty(Waste.Value);
    }

    public SectorFeedback SectorFeedback { get; internal set; }
}
