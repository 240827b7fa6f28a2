// Stand-in for the toolkit's Toast: showing one hands its text to Toast.Shown (the device program
// prints it there), or to the console when nothing listens.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short, Long }

    public interface IToast
    {
        string Text { get; }
        ToastDuration Duration { get; }
        double TextSize { get; }
        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        public static event EventHandler<string>? Shown;

        public string Text { get; private init; } = "";
        public ToastDuration Duration { get; private init; }
        public double TextSize { get; private init; }

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14)
            => new Toast { Text = message, Duration = duration, TextSize = textSize };

        public Task Show(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            if (Shown is { } shown) shown(this, Text);
            else Console.WriteLine($"[toast] {Text}");
            return Task.CompletedTask;
        }
    }
}
