using FarmManagement.Core.DotNetExtensions;
using FarmManagement.MauiExtensions;
using System;

namespace FarmManagement.FruitApp.ViewModels
{
    /// <summary>
    /// Groups work order summaries under one fruit, box and day, and inherits a selectable flag for
    /// list binding. Nothing here fills TotalKg or AvgSpeed. Callers must compute them from
    /// WorkOrders and assign them.
    /// </summary>
    public class WorkOrderGroupingViewModel : SelectableViewModel
    {
        public string Fruit { set; get; }
        public string Box { set; get; }
        public DateTime Day { set; get; }
        public MauiCollection<WorkOrderSummaryViewModel> WorkOrders { set; get; } = new MauiCollection<WorkOrderSummaryViewModel>();

        public Observable<double> TotalKg { set; get; } = new Observable<double>();
        public Observable<double> AvgSpeed { set; get; } = new Observable<double>();
    }
}
