/*
 * Shows one person's or team's share of a work order. Assigning PersonWorkOrder copies the model's
 * ids, start and stop times and started and ended flags into observables, and picks themed text
 * and background colours. Changing the model object in place does not refresh these values,
 * because only the setter calls UpdateFromModel. Name, EmployeeNumber and AmountLabel are not
 * filled from the model; callers set them.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models;
using System;
using System.Linq.Expressions;
using FarmManagement.MauiExtensions;

namespace FarmManagement.FruitApp.ViewModels
{
    public class PersonWorkOrderViewModel : BasicViewModel
    {
        private double amount;

        public Observable<double> Amount { set; get; } = new Observable<double>();
        public Observable<object> TextColor { set; get; } = new Observable<object>();
        public Observable<object> BackgroundColor { set; get; } = new Observable<object>();

        public Observable<TimeSpan> StartTime { set; get; } = new Observable<TimeSpan>();
        public Observable<TimeSpan> StopTime { set; get; } = new Observable<TimeSpan>();
        public Observable<bool> Ended { set; get; } = new Observable<bool>();
        public Observable<bool> Started { set; get; } = new Observable<bool>();
        public Observable<bool> CanOpenOptions { set; get; } = new Observable<bool>();

        private PersonWorkOrder personWorkOrder;

        /// <summary>
        /// Each assignment refreshes every derived observable through UpdateFromModel. Assigning
        /// null makes that refresh fail, because it reads the model's fields.
        /// </summary>
        public PersonWorkOrder PersonWorkOrder
        {
            set
            {
                personWorkOrder = value;
                UpdateFromModel();
            }
            get => personWorkOrder;
        }

        public string Name { set; get; }
       
        public string Id { set; get; }
        public int EmployeeNumber { set; get; }
        public string PersonId { set; get; }

        /// <summary>
        /// Teams show only their name. A person with EmployeeNumber 12 and Name "Ann" shows "(12)
        /// Ann". Reading this requires PersonWorkOrder to be set, and it raises no change
        /// notification.
        /// </summary>
        public string Description
        {
            get
            {
                return IsTeam ? Name : $"({EmployeeNumber}) {Name}";
            }
        }

        public bool IsTeam { get => PersonWorkOrder.IsTeam; }
        public string AmountLabel { set; get; }

        /// <summary>
        /// Started and Ended are true when the matching time is not TimeSpan.Zero. The colours
        /// follow the model's own Ended flag rather than the End time, so the two can disagree. An
        /// ended entry gets the Background_B background and the inactive text colour, and any other
        /// entry gets Primary and the normal text colour.
        /// </summary>
        void UpdateFromModel()
        {
            Id = PersonWorkOrder.Id;
            PersonId = PersonWorkOrder.PersonId;
            Started.Value = PersonWorkOrder.Start != TimeSpan.Zero;
            Ended.Value = PersonWorkOrder.End != TimeSpan.Zero;
            CanOpenOptions.Value = true;
            StartTime.Value = PersonWorkOrder.Start;
            StopTime.Value = PersonWorkOrder.End;

            ViewColors.TryGetThemedColor("Primary", out var primary);
            ViewColors.TryGetThemedColor("Background_B", out var background_b);
            ViewColors.TryGetThemedColor("Text", out var text);
            ViewColors.TryGetThemedColor("Text_Inactive", out var text_inactive);

            BackgroundColor.Value = PersonWorkOrder.Ended ? background_b : primary;
            TextColor.Value = PersonWorkOrder.Ended ? text_inactive : text;

        }
    }
}
