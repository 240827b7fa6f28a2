/*
 * Possible outcomes of application initialization, including when tenant setup is still needed.
 */
namespace FarmManagement.Business
{
    public enum InitializationResponse
    {
        Ok,
        Unauthorized,
        Error,
        SetupRequired
    }
}
