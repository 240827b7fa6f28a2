// Stand-in for Mopups' interfaces: the popup navigation (the stack of shown popups) and a popup page.
using Mopups.Events;
using Mopups.Pages;

namespace Mopups.Interfaces
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        event EventHandler<PopupNavigationEventArgs>? Pushed;
        event EventHandler<PopupNavigationEventArgs>? Popped;
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Mopups.Pages.Interfaces
{
    public interface IPopupPage
    {
        bool CloseWhenBackgroundIsClicked { get; set; }
        Task SendBackgroundClick();
    }
}

namespace Mopups.Events
{
    public class PopupNavigationEventArgs(PopupPage page, bool isAnimated) : EventArgs
    {
        public PopupPage Page { get; } = page;
        public bool IsAnimated { get; } = isAnimated;
    }
}
