// Stand-in for Mopups' PopupPage: a page shown over the current page through MopupService.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Mopups.Services;

namespace Mopups.Pages;

public class PopupPage : ContentPage, Mopups.Pages.Interfaces.IPopupPage
{
    public PopupPage() => BackgroundColor = Color.FromArgb("#80000000");

    public bool CloseWhenBackgroundIsClicked { get; set; } = true;

    public event EventHandler? BackgroundClicked;

    protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

    // A tap outside the popup's content: closes it when OnBackgroundClicked says so.
    public async Task SendBackgroundClick()
    {
        BackgroundClicked?.Invoke(this, EventArgs.Empty);
        if (OnBackgroundClicked() && MopupService.Instance.PopupStack.Contains(this))
            await MopupService.Instance.RemovePageAsync(this);
    }
}
