// Stands in for the phone's share sheet (MAUI Essentials' Share, which throws on plain net10.0): says what is handed on.
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace FarmManagement.Device;

public sealed class Sharing : IShare
{
    public Task RequestAsync(ShareTextRequest request) => Say(request.Title, request.Text ?? request.Uri);

    public Task RequestAsync(ShareFileRequest request) => Say(request.Title, request.File.FullPath);

    public Task RequestAsync(ShareMultipleFilesRequest request) => Say(request.Title, string.Join(", ", request.Files.Select(f => f.FullPath)));

    static Task Say(string title, string what)
    {
        Console.WriteLine($"[share] {title}: {what}");
        return Task.CompletedTask;
    }
}
