/*
 * Wraps an item of any type together with a selection flag for list binding. Both setters raise a
 * change notification on every assignment, even when the new value equals the old one.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Models;

namespace FarmManagement.FruitApp.ViewModels
{
    public class SelectableItemViewModel<T> : BasicViewModel
    {
        private bool selected;
        private T item;

        public T Item
        {
            get => item;
            set
            {
                item = value; OnPropertyChanged(nameof(Item));
            }
        }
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
