// Stands in for the phone's screen: renders the shown page and popups as plain text and acts on
// the typed commands (tap, type, pick, check, date, time, back, go). Runs on the UI thread.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Maui.Controls.Internals;

namespace FarmManagement.Device;

/// <summary>
/// Unlike a real screen, this one draws nothing and takes no touches. Each Render rebuilds the text
/// and the list of targets that the commands search. Every command finds its element through Find,
/// which renders first, so the command acts on what is shown at that moment.
/// </summary>
public sealed class Screen(Func<IReadOnlyList<Page>> popups, Func<Page, Task> closePopup, Action<Page> showing)
{
    sealed record Target(Element Element, string Id, string Text, string Kind);

    readonly List<Target> targets = new();
    readonly StringBuilder text = new();
    // Item views made from templates, kept per list so they keep their state between renders.
    readonly ConditionalWeakTable<Element, Dictionary<object, Element>> realized = new();
    readonly ConditionalWeakTable<Element, object> itemOf = new();

    public Window Window { get; set; }

    public string Render()
    {
        targets.Clear();
        text.Clear();
        var root = Window?.Page;
        if (root == null) return "(nothing shown)";
        ShowPage(root.Navigation.ModalStack.LastOrDefault() ?? root);
        foreach (var popup in popups())
        {
            targets.Clear(); // a popup covers what is behind it
            showing(popup);
            Line(0, $"== popup {popup.GetType().Name}{Title(popup)} ==");
            Visit(popup, 1);
        }
        return text.ToString();
    }

    void ShowPage(Page page)
    {
        showing(page);
        switch (page)
        {
            case Shell shell:
                Line(0, $"== {shell.GetType().Name}{Title(shell)} ==");
                var sections = shell.CurrentItem?.Items.Where(s => s.IsVisible).ToList() ?? new();
                if (sections.Count > 1)
                    Line(1, "tabs: " + string.Join(" | ", sections.Select(s =>
                    {
                        Add(s, Id(s), s.Title);
                        foreach (var c in s.Items) Add(s, Id(c), null);
                        return (s == shell.CurrentItem.CurrentItem ? "*" : "") + s.Title + Hash(Id(s));
                    })));
                Toolbar(shell);
                // The platform makes the current tab's page when it shows it.
                (shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.GetOrCreateContent();
                if (shell.CurrentPage != null) ShowPage(shell.CurrentPage);
                break;
            case NavigationPage nav: ShowPage(nav.CurrentPage); break;
            case FlyoutPage flyout: ShowPage(flyout.Detail); break;
            case TabbedPage tabs:
                Line(1, "tabs: " + string.Join(" | ", tabs.Children.Select(c =>
                {
                    Add(c, Id(c), c.Title);
                    return (c == tabs.CurrentPage ? "*" : "") + c.Title;
                })));
                ShowPage(tabs.CurrentPage);
                break;
            default:
                Line(0, $"== {page.GetType().Name}{Title(page)}{Hash(Id(page))} ==");
                Add(page, Id(page), null);
                Toolbar(page);
                Visit(page, 1);
                break;
        }
    }

    void Toolbar(Page page)
    {
        foreach (var item in page.ToolbarItems.Where(t => !string.IsNullOrWhiteSpace(t.Text) || Id(t) != null))
        {
            Add(item, Id(item), item.Text, "toolbar");
            Line(1, $"toolbar{Hash(Id(item))}{Quote(item.Text)}{Off(item.IsEnabled)}");
        }
    }

    void Visit(Element e, int depth)
    {
        if (e is VisualElement { IsVisible: false }) return;
        var line = e is Page ? null : Describe(e);
        if (line != null)
        {
            Line(depth++, (itemOf.TryGetValue(e, out _) ? "- " : "") + line);
            Add(e, Id(e), Text(e), line.Split(' ')[0]);
        }
        foreach (var child in Children(e)) Visit(child, depth);
    }

    IEnumerable<Element> Children(Element e)
    {
        switch (e)
        {
            case ItemsView list:
                var items = Realize(list, list.ItemsSource, list.ItemTemplate).ToList();
                if (items.Count == 0 && list.EmptyView != null)
                    items = list.EmptyView is View v ? [v] : [new Label { Text = list.EmptyView.ToString() }];
                return list is StructuredItemsView s ? [.. Part(s, s.Header, s.HeaderTemplate), .. items, .. Part(s, s.Footer, s.FooterTemplate)] : items;
            case ListView list: return [.. Part(list, list.Header, list.HeaderTemplate), .. Realize(list, list.ItemsSource, list.ItemTemplate), .. Part(list, list.Footer, list.FooterTemplate)];
            case TableView table: return table.Root.SelectMany(section => section.Prepend<Element>(new Label { Text = section.Title }));
            case ViewCell cell: return cell.View == null ? [] : [cell.View];
            default: return ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>();
        }
    }

    // Makes each item's view from its template (grouped lists: the group, then its items).
    IEnumerable<Element> Realize(Element list, IEnumerable source, DataTemplate template)
    {
        // Unlike the platform's lists, which make views only for items scrolled into sight and
        // reuse them, this makes a view for every item in the source. It keeps that view for its
        // item for as long as the list lives.
        var made = realized.GetOrCreateValue(list);
        var grouped = list is GroupableItemsView { IsGrouped: true } || list is ListView { IsGroupingEnabled: true };
        foreach (var item in source ?? Array.Empty<object>())
        {
            if (grouped) yield return new Label { Text = item?.ToString() };
            foreach (var entry in grouped ? (IEnumerable)item : new[] { item })
            {
                if (!made.TryGetValue(entry ?? "", out var view))
                {
                    var t = template is DataTemplateSelector selector ? selector.SelectTemplate(entry, list) : template;
                    view = t?.CreateContent() as Element ?? new Label { Text = entry?.ToString() };
                    view.BindingContext = entry;
                    view.Parent = list;
                    itemOf.AddOrUpdate(view, entry);
                    made[entry ?? ""] = view;
                }
                yield return view;
            }
        }
    }

    // A list's header or footer: its view, else made from its template (kept), else its text.
    IEnumerable<Element> Part(Element list, object part, DataTemplate template)
    {
        var made = realized.GetOrCreateValue(list);
        var view = part as Element;
        if (view == null && template != null && !made.TryGetValue(template, out view))
        {
            made[template] = view = template.CreateContent() as Element;
            if (part != null) view.BindingContext = part;
        }
        if (view == null) return part == null ? [] : [new Label { Text = part.ToString() }];
        view.Parent ??= list;
        return [view];
    }

    string Describe(Element e)
    {
        var id = Id(e);
        var text = Text(e);
        var s = e switch
        {
            Label => string.IsNullOrEmpty(text) && id == null ? null : $"Label{Hash(id)}{Quote(text)}",
            Button b => $"Button{Hash(id)}{Quote(text)}{Off(b.IsEnabled)}",
            ImageButton b => $"ImageButton{Hash(id)}{Off(b.IsEnabled)}",
            Entry x => $"Entry{Hash(id)}{Quote(x.IsPassword && !string.IsNullOrEmpty(x.Text) ? "****" : x.Text ?? "")}{Hint(x.Placeholder)}{Off(x.IsEnabled)}",
            InputView x => $"{e.GetType().Name}{Hash(id)}{Quote(x.Text ?? "")}{Hint(x.Placeholder)}",
            Picker p => $"Picker{Hash(id)}{Quote(text ?? "")}{Hint(p.Title)} [{string.Join(" | ", p.Items.Take(15))}{(p.Items.Count > 15 ? " | ..." : "")}]",
            DatePicker d => $"DatePicker{Hash(id)} {d.Date:yyyy-MM-dd}",
            TimePicker t => $"TimePicker{Hash(id)} {t.Time:hh\\:mm}",
            CheckBox c => $"CheckBox{Hash(id)} [{(c.IsChecked ? "x" : " ")}]",
            Switch w => $"Switch{Hash(id)} [{(w.IsToggled ? "on" : "off")}]",
            RadioButton r => $"RadioButton{Hash(id)} ({(r.IsChecked ? "o" : " ")}){Quote(text)}",
            ActivityIndicator a => a.IsRunning ? $"ActivityIndicator{Hash(id)} (busy)" : null,
            EntryCell c => $"EntryCell{Hash(id)}{Quote(c.Label)} {Quote(c.Text ?? "")}{Hint(c.Placeholder)}",
            TextCell c => $"TextCell{Hash(id)}{Quote(c.Text)}{Quote(c.Detail)}",
            SwitchCell c => $"SwitchCell{Hash(id)}{Quote(c.Text)} [{(c.On ? "on" : "off")}]",
            _ => null,
        };
        var tappable = Tappable(e);
        if (s == null && (id != null || tappable)) s = e.GetType().Name + Hash(id);
        return s != null && tappable ? s + " (tappable)" : s;
    }

    static string Text(Element e) => e switch
    {
        Label l => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text,
        Button b => b.Text,
        InputView x => x.Text,
        Picker p => p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : null,
        RadioButton r => r.Content as string,
        EntryCell c => c.Label,
        TextCell c => c.Text,
        SwitchCell c => c.Text,
        _ => null,
    };

    bool Tappable(Element e) => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
        || itemOf.TryGetValue(e, out _) && (e.Parent is ListView || e.Parent is SelectableItemsView { SelectionMode: not SelectionMode.None })
        || e is ViewCell { Parent: TableView };

    static string Id(Element e) => string.IsNullOrEmpty(e.AutomationId) ? (string.IsNullOrEmpty(e.StyleId) ? null : e.StyleId) : e.AutomationId;
    static string Hash(string id) => id == null ? "" : " #" + id;
    static string Quote(string s) => s == null ? "" : $" \"{s.Replace("\n", " / ")}\"";
    static string Title(Page page) => string.IsNullOrEmpty(page.Title) ? "" : Quote(page.Title);
    static string Hint(string s) => string.IsNullOrEmpty(s) ? "" : $" (hint: {s})";
    static string Off(bool enabled) => enabled ? "" : " (disabled)";

    void Add(Element e, string id, string text, string kind = null) => targets.Add(new Target(e, id, text, kind ?? e.GetType().Name));
    void Line(int depth, string s) => text.Append(' ', depth * 2).AppendLine(s);

    // Finds a shown element by its id, else by its text (exact), its type as printed, its text in part;
    // "name#n" takes the n-th of those matches in printed order.
    T Find<T>(string what) where T : class
    {
        Render();
        Target Match(string name, int n)
        {
            bool Eq(string a) => string.Equals(a, name, StringComparison.OrdinalIgnoreCase);
            var shown = targets.Where(t => t.Element is T).ToList();
            return new[] { shown.Where(t => Eq(t.Id)), shown.Where(t => Eq(t.Text?.Trim())), shown.Where(t => Eq(t.Kind)),
                shown.Where(t => t.Text != null && t.Text.Contains(name, StringComparison.OrdinalIgnoreCase)) }
                .FirstOrDefault(m => m.Any())?.ElementAtOrDefault(n - 1);
        }
        var hash = what.LastIndexOf('#');
        var found = Match(what, 1) ?? (hash > 0 && int.TryParse(what[(hash + 1)..], out var n) ? Match(what[..hash], n) : null);
        return found?.Element as T ?? throw new InvalidOperationException($"nothing shown called \"{what}\"" + (typeof(T) == typeof(Element) ? "" : $" ({typeof(T).Name})"));
    }

    public string Tap(string what)
    {
        var e = Find<Element>(what);
        switch (e)
        {
            case MenuItem item when !item.IsEnabled:
            case VisualElement { IsEnabled: false }:
                return "disabled";
            case MenuItem item: ((IMenuItemController)item).Activate(); return null;
            case ShellSection section: ((IShellItemController)section.Parent).ProposeSection(section); section.Parent.Parent.SetValue(Shell.CurrentItemProperty, section.Parent); return null;
            case Page tab when tab.Parent is TabbedPage tabs: tabs.CurrentPage = tab; return null;
            // A real touch raises these three over time; here they run back to back, with nothing
            // between press and release.
            case IButton button: button.Pressed(); button.Released(); button.Clicked(); return null;
            case CheckBox or Switch or RadioButton: return Check(what);
        }
        for (var x = e; x != null && x is not Page; x = x.Parent)
        {
            if (x is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap)
            {
                // The tap is sent through the recognizer's own method with the view and null for
                // every other parameter, so a handler gets no touch position, as a real tap would
                // give.
                var send = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!;
                send.Invoke(tap, [v, .. send.GetParameters().Skip(1).Select(p => (object)null)]);
                return null;
            }
            if (itemOf.TryGetValue(x, out var item))
            {
                if (x.Parent is ListView list) list.NotifyRowTapped(0, list.ItemsSource.Cast<object>().ToList().IndexOf(item), x as Cell);
                else if (x.Parent is SelectableItemsView { SelectionMode: SelectionMode.Multiple } many)
                    _ = many.SelectedItems.Remove(item) || Add(many.SelectedItems, item);
                else if (x.Parent is SelectableItemsView { SelectionMode: SelectionMode.Single } one) one.SelectedItem = item;
                else continue;
                return null;
            }
            if (x is Cell { Parent: TableView } cell)
            {
                typeof(Cell).GetMethod("OnTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(cell, null);
                return null;
            }
        }
        return e is InputView or EntryCell ? "use: type <id> <text>" : "nothing to tap there";
    }

    static bool Add(IList<object> list, object item) { list.Add(item); return true; }

    public string Type(string what, string value)
    {
        switch (Find<Element>(what))
        {
            // The whole text is set at once, so TextChanged is raised once rather than per key,
            // and Completed is not raised.
            case InputView x: x.Text = value; return null;
            case EntryCell c: c.Text = value; return null;
            default: return "not a text field";
        }
    }

    public string Pick(string what, string value)
    {
        var picker = Find<Picker>(what);
        var index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase))
            ?? picker.Items.FirstOrDefault(i => i.Contains(value, StringComparison.OrdinalIgnoreCase)));
        if (index < 0) return $"no item \"{value}\"";
        picker.SelectedIndex = index;
        return null;
    }

    public string Check(string what)
    {
        switch (Find<Element>(what))
        {
            case CheckBox c: c.IsChecked = !c.IsChecked; return null;
            case Switch s: s.IsToggled = !s.IsToggled; return null;
            case SwitchCell s: s.On = !s.On; return null;
            case RadioButton r: r.IsChecked = true; return null;
            default: return "not a check box";
        }
    }

    public string Date(string what, string value)
    {
        Find<DatePicker>(what).Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        return null;
    }

    public string Time(string what, string value)
    {
        Find<TimePicker>(what).Time = TimeSpan.ParseExact(value, "hh\\:mm", CultureInfo.InvariantCulture);
        return null;
    }

    // The phone's back key: the top popup first, then a modal page, then the page's own handling.
    public async Task<string> Back()
    {
        if (popups().LastOrDefault() is { } popup)
        {
            if (!popup.SendBackButtonPressed()) await closePopup(popup);
            return null;
        }
        var root = Window.Page;
        if (root.Navigation.ModalStack.Count > 0)
        {
            await root.Navigation.PopModalAsync();
            return null;
        }
        // Where the real back key would close the app, this only reports it and leaves everything
        // shown.
        return root.SendBackButtonPressed() ? null : "(back would leave the app)";
    }
}
