/*
 * A numeric keypad popup builds an amount string on the view model through digit, comma and
 * backspace buttons, then parses it into a Registration returned through Close. The same view
 * model is both the binding context and the Model field, so keypad edits and the final parse read
 * one Amount.
 */
using FarmManagement.Core.Integration;
using FarmManagement.Core.Language;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.Models;
using FarmManagement.Views.Controls;

namespace FarmManagement.Views.PopUps.Work;

public partial class WorkRegistrationPopUp : AwaitablePopupPage
{
  internal readonly WorkRegistrationPopUpViewModel Model;

  public WorkRegistrationPopUp(WorkRegistrationPopUpViewModel model)
  {
    InitializeComponent();

    BindingContext = model;
    Model = model;
  }

  protected override void BeforeShowAsync()
  {
    if (Model.IsCorrection)
    {
      amountEntry.BackgroundColor = Color.FromArgb("#fc7b03");
    }
  }

  private void Button_Clicked(object sender, EventArgs e)
  {
    // With an empty Amount, the result is closed without its Amount being set.
    Registration result = new();

    if (!string.IsNullOrEmpty(Model.Amount))
    {
      // Commas become dots and the invariant culture is used, so "3,456" parses as 3.456 and
      // rounds to 3.46; a failed parse leaves amount at 0.
      double.TryParse(Model.Amount.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture, out var amount);

      // Handle NaN or Infinity values
      if (double.IsNaN(amount) || double.IsInfinity(amount))
      {
        result.Amount = 0;
      }
      else
      {
        result.Amount = Math.Round(amount, 2);
      }
    }

    Close(result);
  }

  private void Button_Number_Clicked(object sender, EventArgs e)
  {
    var viewModel = BindingContext as WorkRegistrationPopUpViewModel;

    if (sender is not Button button)
    {
      return;
    }

    if (button.Text == ",")
    {
      // A comma is added only after at least one character and only if none is present yet, so
      // Amount holds at most one comma.
      if (viewModel!.Amount is { Length: > 0 } && viewModel.Amount.IndexOf(",") == -1)
      {
        viewModel.Amount += button.Text;
      }
    }
    else
    {
      viewModel!.Amount += button.Text;
    }
  }

  private void Button_Back_Clicked(object sender, EventArgs e)
  {
    var viewModel = BindingContext as WorkRegistrationPopUpViewModel;

    if (!string.IsNullOrEmpty(viewModel!.Amount))
    {
      // Skipped when empty, because removing the last character of an empty string would throw.
      viewModel.Amount = viewModel.Amount[..^1];
    }
  }
}
