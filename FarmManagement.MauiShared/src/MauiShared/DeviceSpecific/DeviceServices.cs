namespace FarmManagement.MauiShared.DeviceSpecific
{
    public interface IFileShare
    {
        Task ShareFile(string title, string filePath, string contentType);
    }

    /// <summary>Hands the file to the phone's share sheet.</summary>
    public class DefaultFileShare : IFileShare
    {
        public Task ShareFile(string title, string filePath, string contentType) =>
            Share.Default.RequestAsync(new ShareFileRequest(title, new ShareFile(filePath, contentType)));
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
    /// <summary>Stand-in for the app store's update service, which is not here: no update is offered.</summary>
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
