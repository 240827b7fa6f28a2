/*
 * View-model data for one calendar day: its date plus month, day and day-number text, all set by
 * callers and none raising change notifications.
 */
using FarmManagement.AppViewModels;
using System;

namespace FarmManagement.FruitApp.ViewModels
{
    public class DayViewModel : BasicViewModel
    {
        public DateTime Date { set; get; }
        public string Month { set; get; }
        public string Day { set; get; }
        public string DayNumber { set; get; }
    }
}
