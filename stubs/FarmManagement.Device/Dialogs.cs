// Stands in for the phone's dialogs: MAUI's alerts, action sheets and prompts are printed and wait
// for a typed answer. MAUI's AlertManager asks the window handler's MauiContext services for these
// keyed delegates, and a page asks only once it has a handler: this gives both their handlers.
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace FarmManagement.Device;

public sealed class Dialogs : IServiceProvider, IKeyedServiceProvider
{
    sealed record Pending(string Text, string[] Choices, Func<string, bool> Answer);

    readonly ConcurrentQueue<Pending> pending = new();
    readonly IServiceProvider services;

    public Dialogs(IServiceProvider services) => this.services = services;

    // Gives the window (or a shown page) a handler whose services answer MAUI's dialog requests.
    public void Attach(Element element)
    {
        if (element.Handler != null) return;
        IElementHandler handler = element is Window ? new WindowHandler() : new PageHandler();
        handler.SetMauiContext(new MauiContext(this));
        element.Handler = handler;
    }

    public object GetService(Type serviceType) => services.GetService(serviceType);

    public object GetKeyedService(Type serviceType, object serviceKey) => serviceKey switch
    {
        "Microsoft.Maui.Controls.DisplayAlert" => (Func<Page, AlertArguments, Task<bool>>)Alert,
        "Microsoft.Maui.Controls.DisplayActionSheet" => (Func<Page, ActionSheetArguments, Task<string>>)ActionSheet,
        "Microsoft.Maui.Controls.DisplayPrompt" => (Func<Page, PromptArguments, Task<string>>)Prompt,
        _ => (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
    };

    public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} {serviceKey}");

    public bool HasPending => !pending.IsEmpty;

    public string PendingText => pending.TryPeek(out var p) ? p.Text : null;

    // A typed line answers the oldest dialog; false when it is no answer to it.
    public bool Answer(string line)
    {
        if (!pending.TryPeek(out var p)) return false;
        if (!p.Answer(line.Trim()))
        {
            Console.WriteLine($"? answer with: {string.Join(" | ", p.Choices)}");
            return false;
        }
        pending.TryDequeue(out _);
        return true;
    }

    Task<T> Ask<T>(string text, string[] choices, Func<string, (bool ok, T value)> answer)
    {
        var result = new TaskCompletionSource<T>();
        pending.Enqueue(new Pending(text, choices, line =>
        {
            var (ok, value) = answer(line);
            if (ok) result.SetResult(value);
            return ok;
        }));
        Console.WriteLine(text);
        return result.Task;
    }

    static bool Is(string line, string choice) => choice != null && string.Equals(line, choice, StringComparison.OrdinalIgnoreCase);

    Task<bool> Alert(Page page, AlertArguments a)
    {
        var choices = new[] { a.Accept, a.Cancel }.Where(c => c != null).ToArray();
        return Ask($"[alert] {a.Title}: {a.Message}  ({string.Join(" | ", choices)})", choices, line =>
            Is(line, a.Accept) ? (true, true) : Is(line, a.Cancel) || choices.Length == 1 ? (true, false) : (false, false));
    }

    Task<string> ActionSheet(Page page, ActionSheetArguments a)
    {
        var choices = a.Buttons.Append(a.Destruction).Append(a.Cancel).Where(c => c != null).ToArray();
        return Ask($"[action sheet] {a.Title}  ({string.Join(" | ", choices)})", choices, line =>
            choices.FirstOrDefault(c => Is(line, c)) is string c ? (true, c) : (false, null));
    }

    Task<string> Prompt(Page page, PromptArguments a)
    {
        var choices = new[] { $"<text> ({a.Accept})", $"\"{a.Cancel}\" alone" };
        // Any line other than the cancel word is returned as typed; unlike MAUI's prompt, the
        // initial value, maximum length and keyboard are not applied.
        return Ask($"[prompt] {a.Title}: {a.Message}  (type the text; \"{a.Cancel}\" alone cancels)", choices, line =>
            Is(line, a.Cancel) ? (true, null) : (true, line));
    }

    sealed class WindowHandler() : ElementHandler<Window, object>(new PropertyMapper<Window, WindowHandler>())
    {
        protected override object CreatePlatformElement() => new();
    }

    sealed class PageHandler() : ViewHandler<IView, object>(new PropertyMapper<IView, PageHandler>())
    {
        protected override object CreatePlatformView() => new();
    }
}
