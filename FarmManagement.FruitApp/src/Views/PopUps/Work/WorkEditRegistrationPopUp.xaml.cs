/*
 * A popup for entering or editing a registration amount with on-screen digit, comma and back
 * buttons that edit the view model's Amount text. Saving parses that text into a new or existing
 * registration and passes it to Close. Deleting flags the existing registration and passes that
 * instead.
 */
using FarmManagement.Core.Language;
using FarmManagement.MauiShared.Extensions;
using System.Globalization;

namespace FarmManagement.Views.PopUps.Work;

public partial class WorkEditRegistrationPopUp : AwaitablePopupPage
{
    /// <summary>
    /// This is the same instance as BindingContext, so the handlers can read either one.
    /// </summary>
    internal readonly WorkEditRegistrationPopUpViewModel Model;

    public WorkEditRegistrationPopUp(WorkEditRegistrationPopUpViewModel model)
    {
        InitializeComponent();
        BindingContext = model;
        Model = model;
    }

    protected override void BeforeShowAsync()
    {
        // In correction mode the amount entry is shown in orange.
        if (Model.IsCorrection)
            amountEntry.BackgroundColor = Color.FromArgb("#fc7b03");
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        // Clearing IsDeleted means that saving undoes an earlier delete flag.
        var registration = Model.Registration == null ? new Models.Registration() : Model.Registration;
        registration.IsDeleted = false;
        // When Amount is empty, the registration is closed with its amount and time unchanged.
        if (!string.IsNullOrEmpty(Model.Amount))
        {
            // Replace comma with period to handle both decimal separators
            double.TryParse(Model.Amount.Replace(',', '.'), CultureInfo.InvariantCulture, out double amount);

            // Do not save NaN or Infinity values
            if (double.IsNaN(amount) || double.IsInfinity(amount))
            {
                registration.Amount = 0;
            }
            else
            {
                // "3,456" becomes "3.456", then 3.456, which is stored as 3.46. A parse failure
                // leaves 0.
                registration.Amount = Math.Round(amount, 2);
            }

            // Set registration time
            if (Model.Time != TimeSpan.Zero)
                registration.Time = Model.Time;
        }

        Close(registration);
    }

    private void Button_Number_Clicked(object sender, EventArgs e)
    {
        var model = BindingContext as WorkEditRegistrationPopUpViewModel;
        var button = sender as Button;
        if (button != null)
        {
            if (model.Amount == null)
                model.Amount = "";

            // A comma is accepted only after at least one character and only once. For example, ""
            // ignores it and "5" becomes "5,".
            if (button.Text == ",")
            {
                // Disallow leading ',' and multiple ','
                if (model.Amount != null && model.Amount.Length > 0 && model.Amount.IndexOf(",") == -1)
                {
                    model.Amount += button.Text;
                }
            }
            else
                model.Amount += button.Text;
        }
    }

    private void Button_Back_Clicked(object sender, EventArgs e)
    {
        // Drops the last character. An empty amount is left as it is.
        if (!string.IsNullOrEmpty(Model.Amount))
            Model.Amount = Model.Amount.Substring(0, Model.Amount.Length - 1);
    }

    private void DeleteButton_Clicked(object sender, EventArgs e)
    {
        // Requires an existing Registration.
        Model.Registration.IsDeleted = true;
        Close(Model.Registration);
    }
}
