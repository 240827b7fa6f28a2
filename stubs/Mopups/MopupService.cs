// Stand-in for Mopups' MopupService and its popup navigation: keeps the stack of shown popups, each
// hung under the window's page, and sends them appearing/disappearing as the platform would.
using Microsoft.Maui.Controls;
using Mopups.Events;
using Mopups.Interfaces;
using Mopups.Pages;

namespace Mopups.Services;

public static class MopupService
{
    public static IPopupNavigation Instance { get; set; } = new PopupNavigation();
}

public class PopupNavigation : IPopupNavigation
{
    private readonly List<PopupPage> stack = new();

    public IReadOnlyList<PopupPage> PopupStack => stack.AsReadOnly();
    public event EventHandler<PopupNavigationEventArgs>? Pushed;
    public event EventHandler<PopupNavigationEventArgs>? Popped;

    public Task PushAsync(PopupPage page, bool animate = true)
    {
        if (stack.Contains(page))
            throw new InvalidOperationException("The page has been pushed already.");
        page.Parent ??= Application.Current?.Windows.FirstOrDefault()?.Page;
        stack.Add(page);
        // Nothing is drawn or animated and the task is already complete; animate only reaches the
        // Pushed event. Mopups itself shows the page through the platform, animated when asked.
        page.SendAppearing();
        Pushed?.Invoke(this, new PopupNavigationEventArgs(page, animate));
        return Task.CompletedTask;
    }

    public Task PopAsync(bool animate = true) => stack.Count == 0
        ? throw new InvalidOperationException("No page in the popup stack.")
        : RemovePageAsync(stack[^1], animate);

    public async Task PopAllAsync(bool animate = true)
    {
        while (stack.Count > 0)
            await RemovePageAsync(stack[^1], animate);
    }

    public Task RemovePageAsync(PopupPage page, bool animate = true)
    {
        if (!stack.Remove(page))
            throw new InvalidOperationException("The page has not been pushed or has been removed already.");
        page.SendDisappearing();
        Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
        return Task.CompletedTask;
    }
}
