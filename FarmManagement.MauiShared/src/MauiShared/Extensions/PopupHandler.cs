/*
 * Resolves popup pages from the service provider and shows them through their awaitable ShowAsync.
 * Confirm returns the bool a QuestionPopup closes with, which is false when it closes without a
 * bool. Notify waits only until the NotifyPopup closes and drops its value.
 */
using System.Diagnostics.CodeAnalysis;
using FarmManagement.Core;
using FarmManagement.MauiShared.Popups;

namespace FarmManagement.MauiShared.Extensions
{
    public class PopupHandler : IPopupHandler
    {
        private readonly IServiceProvider provider;

        public PopupHandler(IServiceProvider provider)
        {
            this.provider = provider;
        }

        public async Task<bool> Confirm(string title, string message)
        {
            var popup = CreatePopup<QuestionPopup>();

            popup.SetInfo(title, message);

            return await popup.ShowAsync<bool>();
        }

        public T CreatePopup<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors | DynamicallyAccessedMemberTypes.PublicMethods)] T>() where T : IAwaitablePopupPage
        {
            // Throws when T is not registered with the container.
            return provider.GetRequiredService<T>();
        }

        public async Task Notify(string title, string message)
        {
            var popup = CreatePopup<NotifyPopup>();

            popup.SetInfo(title, message);

            await popup.ShowAsync<bool>();
        }

        public Task<bool> QuestionPopup(string question)
        {
            // An empty title, so only the question is shown.
            return Confirm(string.Empty, question);
        }
    }
}
