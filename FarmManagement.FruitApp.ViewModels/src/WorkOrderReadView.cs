/*
 * Read-only display state for one work order in a list. Most status checks read the wrapped Order
 * directly, so Order must be set before Closed or Started change or a status method is called.
 * When Started raises Changed, Active is recomputed. When Closed is set, the background is
 * recomputed from themed resource colours. UpdateViewStatisticValues copies speed and total
 * kilograms from the order's statistics.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Core;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models;
using System;
using System.Collections.Generic;

namespace FarmManagement.FruitApp.ViewModels
{
    public class WorkOrderReadView : BasicViewModel
    {
        private bool closed;
        private bool active;
        private string box;
        private string fruitVariety;
        private bool visible;
        private readonly IResourceColors resourceColors;
        private double amount;

        public Observable<int> Count { set; get; } = new Observable<int>();
        public Observable<TimeSpan> Started { set; get; } = new Observable<TimeSpan>();
        public Observable<TimeSpan> Stopped { set; get; } = new Observable<TimeSpan>();
        public Observable<object> BackgroundColor { set; get; } = new Observable<object>();
        public Observable<int> PersonCount { set; get; } = new Observable<int>();
        public Observable<double> Speed { set; get; } = new Observable<double>();

        public string SortBy { get; set; }
        public string Sector { get; set; }
        public string Location { get; set; }
        public string Fruit { get; set; }
        public string FruitVariety { get => fruitVariety; set { fruitVariety = value; OnPropertyChanged(nameof(FruitVariety)); } }
        public string AssignedLeader { get; set; }
        public string BoxId { get; set; }
        public string Box { get => box; set { box = value; OnPropertyChanged(nameof(Box)); } }
        public double Amount { get => amount; set { amount = value; OnPropertyChanged(nameof(Amount)); } }
        public string AmountLabel { get; set; }
        public bool Active { get => active; set { active = value; OnPropertyChanged(nameof(Active)); } }
        /// <summary>
        /// The setter updates the background, but SetBackgroundColor decides from Order.Stopped
        /// through IsClosed, not from the value assigned here.
        /// </summary>
        public bool Closed { get => closed; set { closed = value; OnPropertyChanged(nameof(Closed)); SetBackgroundColor(); } }
        /// <summary>
        /// True only when the order has a start time and its stop time is still zero; a stop time
        /// with no start time gives false.
        /// </summary>
        public bool IsOpen()
        {
            return Order.Started > TimeSpan.Zero && Order.Stopped == TimeSpan.Zero;
        }

        public bool Visible { get => visible; set { visible = value; OnPropertyChanged(nameof(Visible)); } }
        public DateTime Date { get; set; }
        public string Id { set; get; }
        public WorkOrder Order { set; get; }
        public RegistrationType RegistrationType { set; get; }

        /// <summary>
        /// Subscribes to Started so that any change to it recomputes Active.
        /// </summary>
        public WorkOrderReadView(IResourceColors resourceColors)
        {
            this.resourceColors = resourceColors;
            Started.Changed += Started_Changed;
        }

        /// <summary>
        /// Active is read from Order.Started and Order.Open, not from the Started observable's own
        /// value, so Order must be set before Started changes.
        /// </summary>
        private void Started_Changed(object sender, EventArgs e)
        {
            Active = Order.Started != TimeSpan.Zero && Order.Open;
        }

        /// <summary>
        /// Builds colour keys from the theme, for example "Dark_Background_A" and
        /// "Dark_Background_B" in dark theme. BackgroundColor changes only when both keys are
        /// found. A closed order gets Background_B and any other order gets Background_A.
        /// </summary>
        public void SetBackgroundColor()
        {
            var themePrefix = resourceColors.IsDarkTheme() ? "Dark_" : "Light_";

            if (resourceColors.TryGetColor($"{themePrefix}Background_A", out var background_a) &&
                resourceColors.TryGetColor($"{themePrefix}Background_B", out var background_b))
            {
                if (IsClosed())
                {
                    BackgroundColor.Value = background_b;
                }
                else
                {
                    BackgroundColor.Value = background_a;
                }
            }
        }

        public bool IsStarted()
        {
            return Order.Started > TimeSpan.Zero;
        }

        public bool IsClosed()
        {
            return Order.Stopped > TimeSpan.Zero;
        }

        /// <summary>
        /// Uses the given order, or Order when none is passed. Without statistics nothing changes.
        /// A null TotalKg becomes 0, and the total is rounded to two decimals, so 123.456 becomes
        /// 123.46. Math.Round rounds exact midpoints to the even digit by default.
        /// </summary>
        public void UpdateViewStatisticValues(WorkOrder order = null)
        {
            order = order ?? Order;
            if (order.Statistics != null)
            {
                Speed.Value = order.Statistics.KgPerHour;
                Amount = Math.Round(order.Statistics.TotalKg.GetValueOrDefault(), 2);
            }
        }
    }
}
