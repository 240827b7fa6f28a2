/*
 * Summary of one sector's quality, last feedback and waste, shown as text.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Models;
using System;

namespace FarmManagement.FruitApp.ViewModels
{
    public class SectorStatisticsViewModel : BasicViewModel
    {
        private string name;

        /// <summary>
        /// Name is the only property that raises a change notification; the other properties update
        /// silently when assigned.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged(nameof(Name)); }
        }
        
        public string Quality { set; get; }
        public string LastFeedback { set; get; }
        public DateTime LastFeedbackDate { set; get; }
        public string Waste { set; get; }
    }
}
