/*
 * Holds the amount typed into a work registration pop-up and, whenever Amount is set, recomputes
 * whether a nonzero number was entered and whether a comma may still be typed.
 * RegistrationTypeAllowsComma is read only at that moment, so it should be set before the amount.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using FarmManagement.AppViewModels;
using FarmManagement.Core;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.CloudDb;

namespace FarmManagement.Views.PopUps.Work
{
    public class WorkRegistrationPopUpViewModel : BasicViewModel
    {
        private readonly IPersonOnlineService employeeDataService;

        private string amount;
        private string amountIndicatorLabel;
        private bool amountEntered;
        private bool allowsComma;
        private bool isCorrection;

        public bool AmountEntered
        {
            get { return amountEntered; }
            set { amountEntered = value; OnPropertyChanged(); }
        }

        public string Amount
        {
            get { return amount; }
            set { amount = value; OnPropertyChanged(); AmountChanged(); }
        }
        public bool AllowsComma
        {
            get { return allowsComma; }
            set { allowsComma = value; OnPropertyChanged(); }
        }

        private void AmountChanged()
        {
            // Cleared first so text that fails to parse leaves it false; "0" parses but also stays
            // false, while "3" sets it true.
            AmountEntered = false;
            double amountValue;
            if (double.TryParse(Amount, out amountValue))
            {
                AmountEntered = amountValue != 0;
            }

            // Permits at most one comma: "12" gives true and "12,5" false, provided the
            // registration type allows commas.
            AllowsComma = RegistrationTypeAllowsComma == true
                && Amount.Length > 0
                && !Amount.Contains(','); 
        }

        public string AmountIndicatorLabel
        {
            get { return amountIndicatorLabel; }
            set { amountIndicatorLabel = value; OnPropertyChanged(); }
        }

        public bool IsCorrection
        {
            get { return isCorrection; }
            set { isCorrection = value; OnPropertyChanged(); }
        }


        public ObservableCollection<Person> TeamList { get; set; } = new ObservableCollection<Person>();

        /// <summary>
        /// Changing this later does not recompute AllowsComma until Amount is set again.
        /// </summary>
        public bool RegistrationTypeAllowsComma { get; internal set; }

        public WorkRegistrationPopUpViewModel(IPersonOnlineService employeeDataService)
        {
            this.employeeDataService = employeeDataService;
        }
    }
}
