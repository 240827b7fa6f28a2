/*
 * Base view model for pages that keeps the dispatcher passed to its constructor, which only
 * subclasses can read.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Core;

namespace FarmManagement.FruitApp.ViewModels
{
    public class PageViewModel: BasicViewModel
    {
        protected ISafeDispatcher Dispatcher { get; private set; }

        public PageViewModel(ISafeDispatcher dispatcher)
        {
            Dispatcher = dispatcher;
        }
    }
}
