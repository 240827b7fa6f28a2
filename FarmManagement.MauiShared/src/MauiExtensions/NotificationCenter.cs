/*
 * Shows messages to the user. Alert awaits a modal dialog on the main page, while Message queues a
 * toast onto the main thread and returns at once.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using FarmManagement.Core;
namespace FarmManagement.MauiExtensions
{
    public class NotificationCenter : INotificationCenter
    {
        public async Task Alert(string  message) 
        {
            await Application.Current.MainPage.DisplayAlert("Alert", message, "ok");
        }
        public void Message(string message, MessageDuration duration = MessageDuration.Short) 
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var cancellationTokenSource = new CancellationTokenSource();

                // The cast maps by underlying numeric value, so each MessageDuration member must
                // share its value with the matching ToastDuration member.
                var toastDuration = ((ToastDuration)duration);

                var fontSize = 14;

                var toast = Toast.Make(message, toastDuration, fontSize);

                toast.Show(cancellationTokenSource.Token);
            });
        }
    }
}
