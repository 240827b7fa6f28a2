namespace FarmManagement.MauiShared.DeviceSpecific
{
    public interface IFileShare
    {
    }

    public class DefaultFileShare : IFileShare
    {
    }

    public class ApplicationControl : IApplicationControl
    {
        public void Exit()
        {
            Application.Current?.Quit();
        }
    }
}

namespace FarmManagement.MauiShared.DeviceSpecific.Android
{
    /// <summary>Updates come from the app store; this host has none, so no update is offered.</summary>
    public class AndroidUpdater : IUpdateHandler
    {
        public Task<bool> CheckForUpdate()
        {
            return Task.FromResult(false);
        }

        public Task<bool> Update()
        {
            return Task.FromResult(false);
        }
    }
}
