/*
 * Logs in through AuthenticationEngine and turns any failure into a text in Message, which is
 * cleared at the start of each try.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Business.Auth;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Core.Language;

namespace FarmManagement.MauiShared.Pages;

public class LoginPageViewModel : BasicViewModel
{
    private readonly AuthenticationEngine authenticationEngine;

    public Observable<string> UserName { get; } = new Observable<string>();

    public Observable<string> Password { get; } = new Observable<string>();

    public Observable<string> Message { get; } = new Observable<string>();

    public LoginPageViewModel(AuthenticationEngine authenticationEngine)
    {
        this.authenticationEngine = authenticationEngine;
    }

    public async Task<bool> Login()
    {
        Message.Value = null;
        // Only the user name is trimmed; the password goes through as typed.
        var response = await authenticationEngine.Login(UserName.Value?.Trim(), Password.Value);
        // Success needs all three: the call succeeded, a response came back, and that response is
        // Ok.
        if (response.Success && response.Response != null && response.Response.Ok)
        {
            return true;
        }
        // Uses the first message present: call error, then response exception, then the generic
        // error word.
        Message.Value = response.Error?.Message ?? response.Response?.Exception?.Message ?? Strings.Word_Error;
        return false;
    }
}
