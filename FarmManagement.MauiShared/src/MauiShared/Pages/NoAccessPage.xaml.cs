namespace FarmManagement.MauiShared.Pages;

/// <summary>Shown in a tab whose page the current account may not use.</summary>
public partial class NoAccessPage : ContentPage
{
    public NoAccessPage()
    {
        InitializeComponent();
    }
}
