// Stand-in for the toolkit's StatusBarBehavior (keeps the page's status bar colour) and
// NumericValidationBehavior (checks an entry's text as a number within bounds).
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Behaviors;

/// <summary>
/// Only stores the colour; the toolkit's behavior also applies it to the status bar.
/// </summary>
public class StatusBarBehavior : Behavior<Page>
{
    public static readonly BindableProperty StatusBarColorProperty =
        BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(StatusBarBehavior), Colors.Transparent);

    public Color StatusBarColor
    {
        get => (Color)GetValue(StatusBarColorProperty);
        set => SetValue(StatusBarColorProperty, value);
    }
}

[Flags]
public enum ValidationFlags { None = 0, ValidateOnValueChanged = 8 }

public class NumericValidationBehavior : Behavior<InputView>
{
    public ValidationFlags Flags { get; set; }
    public double MinimumValue { get; set; } = double.NegativeInfinity;
    public double MaximumValue { get; set; } = double.PositiveInfinity;
    public int MaximumDecimalPlaces { get; set; } = int.MaxValue;
    /// <summary>
    /// A plain property here, updated only on flagged text changes; the toolkit's IsValid is
    /// bindable.
    /// </summary>
    public bool IsValid { get; private set; } = true;

    protected override void OnAttachedTo(InputView bindable)
    {
        base.OnAttachedTo(bindable);
        bindable.TextChanged += OnTextChanged;
    }

    protected override void OnDetachingFrom(InputView bindable)
    {
        bindable.TextChanged -= OnTextChanged;
        base.OnDetachingFrom(bindable);
    }

    void OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        if (Flags.HasFlag(ValidationFlags.ValidateOnValueChanged))
            IsValid = Validate(e.NewTextValue);
    }

    bool Validate(string? text)
    {
        if (!double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out var value))
            return false;
        var separator = text!.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
        var decimals = separator < 0 ? 0 : text.Length - separator - 1;
        return value >= MinimumValue && value <= MaximumValue && decimals <= MaximumDecimalPlaces;
    }
}
