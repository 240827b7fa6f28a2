using FarmManagement.Core;
using FarmManagement.Models.Core;

namespace FarmManagement.Firebase;

/// <summary>
/// Helper class that understands the format of JSON Web Tokens and the parts within it
/// </summary>
public class TokenHelper
{
    private readonly ApplicationViewState applicationViewState;

    public TokenHelper(ApplicationViewState applicationViewState)
    {
        this.applicationViewState = applicationViewState;
    }

    internal string GetAuthToken()
    {
        return applicationViewState.Session.AuthToken;
    }

    internal string GetRefreshToken()
    {
        return applicationViewState.Session.RefreshToken;
    }
}
