using FarmManagement.Models;

namespace FarmManagement.Views.PopUps;

/// <summary>
/// One worker row of ViewWorkOrderDetailsPopup, filled once when the list is rebuilt.
/// </summary>
public class WorkOrderDetailsPersonViewModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string StartTime { get; set; }
    public string EndTime { get; set; }
    public double Amount { get; set; }
    public string AmountUnit { get; set; }
    public bool HasChanged { get; set; }
    public PersonWorkOrder PersonWorkOrder { get; set; }
}
