/*
 * Runs SetupHandler with the entered company id and token and reports failure through Message
 * instead of throwing.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Business.Auth;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Core.Language;

namespace FarmManagement.MauiShared.Pages;

/// <summary>First start: the company id and token connect the app to the farm's tenant.</summary>
public class SetupPageViewModel : BasicViewModel
{
    private readonly SetupHandler setupHandler;

    public Observable<string> CompanyId { get; } = new Observable<string>();

    public Observable<string> CompanyToken { get; } = new Observable<string>();

    public Observable<string> Message { get; } = new Observable<string>();

    public SetupPageViewModel(SetupHandler setupHandler)
    {
        this.setupHandler = setupHandler;
    }

    public async Task<bool> Setup()
    {
        Message.Value = null;
        try
        {
            // The id is trimmed; the token goes through as entered.
            if (await setupHandler.Setup(CompanyId.Value?.Trim(), CompanyToken.Value))
            {
                return true;
            }
            // A false result without an exception shows the generic error word.
            Message.Value = Strings.Word_Error;
        }
        catch (Exception e)
        {
            // Any exception from setup becomes the shown message, and Setup returns false.
            Message.Value = e.Message;
        }
        return false;
    }
}
