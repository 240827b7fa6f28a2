/*
 * Holds bindable state for a start date, a day count and a person description, and raises a
 * property-change notification on each set. A new instance starts at the current UTC date and
 * time, with one day.
 */
using FarmManagement.AppViewModels;

namespace FarmManagement.FruitApp.Views.PopUps
{
    public class EmployeeVacationPopupViewModel: BasicViewModel
    {


        public EmployeeVacationPopupViewModel()
        {
            // DateTime.UtcNow keeps the time of day, so Date is not a midnight value unless a
            // binding replaces it.
            Date = DateTime.UtcNow;
            Days = 1;
        }

        private string personDescription;

        public DateTime Date
        {
            get => date;
            set
            {
                date = value;
                OnPropertyChanged();
            }
        }

        public int Days
        {
            get => days;
            set
            {
                days = value;
                OnPropertyChanged();
            }
        }

        public string PersonDescription
        {
            get => personDescription;
            set
            {
                personDescription = value;
                OnPropertyChanged();
            }
        }
        private DateTime date;
        private int days;
    }
}
