/*
 * Base view model that adds a Selected flag. Every assignment raises a change notification, even
 * when the value does not change.
 */
using FarmManagement.AppViewModels;

namespace FarmManagement.FruitApp.ViewModels
{
    public class SelectableViewModel : BasicViewModel
    {
        private bool selected;
        public bool Selected
        {
            get => selected;
            set
            {
                selected = value; OnPropertyChanged(nameof(Selected));
            }
        }
    }
}
