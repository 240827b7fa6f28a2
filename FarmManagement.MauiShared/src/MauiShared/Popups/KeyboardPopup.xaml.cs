/*
 * Numeric keypad popup that builds a decimal string one button at a time and raises TextChanged
 * with the full text after every key or backspace press. Each assignment to Text recomputes
 * AllowsComma, so at most one comma can be entered, never as the first character.
 */
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.MauiShared.Extensions;
using Mopups.Pages;

namespace FarmManagement.MauiShared.Popups;

public partial class KeyboardPopup : AwaitablePopupPage
{
    public event EventHandler<string> TextChanged;

    private bool allowsComma;

    private string text;
    public string Text
    {
        get => text;
        set
        {
            text = value;
            // True only for non-empty text without a comma: "12" gives true, while "12,5" and ""
            // give false.
            AllowsComma.Value = value != null && value.Length > 0 && !value.Contains(',');
        }
    }

    public Observable<bool> AllowsComma { get; set; } = new Observable<bool>();

    public KeyboardPopup()
    {
        InitializeComponent();
        // XAML bindings such as AllowsComma resolve against the popup itself.
        BindingContext = this;
    }

    void Button_Number_Clicked(object sender, EventArgs e)
    {
        if (sender is Button button)
        {
            if (Text == null)
            {
                // Starting from empty lets the appends below work when no text was set.
                Text = "";
            }
            if (button.Text == ",")
            {
                if (Text.Length > 0 && Text.IndexOf(",") == -1)
                {
                    Text += button.Text;
                }
            }
            else
            {
                Text += button.Text;
            }

            if(TextChanged != null)
            {
                TextChanged(this, Text);
            }
        }
    }

    void Button_Back_Clicked(object sender, EventArgs e)
    {
        if (!string.IsNullOrEmpty(Text))
        {
            Text = Text.Substring(0, Text.Length - 1);
        }
        // This still fires when the text was already empty and nothing was removed.
        if (TextChanged != null)
        {
            TextChanged(this, Text);
        }
        if (!string.IsNullOrEmpty(Text))
        {
            AllowsComma.Value = Text.Length > 0 && !Text.Contains(',');
        }
    }

    void Button_Ok_Clicked(object sender, EventArgs e)
    {
        Close(false);
    }
}
