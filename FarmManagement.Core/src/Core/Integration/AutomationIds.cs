/*
 * String constants that identify UI elements, with a prefix for each screen or control. Most
 * values come from nameof, so renaming one of those constants also changes the identifier string
 * that any code matching these elements must use.
 */
namespace FarmManagement.Core.Integration
{
    public class AutomationIds
    {
        public const string Shell_WorkTab = "shellWork";

        /// <summary>
        /// These literals differ from their constant names, so renaming such a constant leaves its
        /// identifier value unchanged.
        /// </summary>
        public const string WorkPageRoot = "workPage";
        public const string Work_NewWorkButton = "newWorkButton";
        /// <summary>
        /// The value is exactly "Work_AddFavourites", taken from the constant's own name.
        /// </summary>
        public const string Work_AddFavourites = nameof(Work_AddFavourites);
        public const string Work_Start = nameof(Work_Start);
        public const string Work_Finish = nameof(Work_Finish);
        public const string Work_AddWorker = nameof(Work_AddWorker);
        public const string Work_WorkOrderOptions = nameof(Work_WorkOrderOptions);
        public const string Registration_Keyboard = nameof(Registration_Keyboard);
        public const string Registration_Submit = nameof(Registration_Submit);
        public const string Work_Picker_Amount = nameof(Work_Picker_Amount);
        public const string Work_Picker_Amount_Unit = nameof(Work_Picker_Amount_Unit);

        public const string NewWork_LocationPicker = "newWork_LocationPicker";
        public const string NewWork_SectorPicker = nameof(NewWork_SectorPicker);
        public const string NewWork_TeamPicker = nameof(NewWork_TeamPicker);
        public const string NewWork_CropPicker = nameof(NewWork_CropPicker);
        public const string NewWork_CropVarietyPicker = nameof(NewWork_CropVarietyPicker);
        public const string NewWork_BoxPicker = nameof(NewWork_BoxPicker);
        public const string NewWork_RegisterTypePicker = nameof(NewWork_RegisterTypePicker);
        public const string NewWork_SaveButton = nameof(NewWork_SaveButton);

        public const string Generic_SearchResult = "SearchResult";

        public const string AddPerson_Results = "PersonResults";
        public const string AddPerson_Apply = nameof(AddPerson_Apply);

        public const string Dialog_Yes_Button = nameof(Dialog_Yes_Button);

        public const string FinishWorkFeedback_Amount = nameof(FinishWorkFeedback_Amount);
        public const string FinishWorkFeedback_Apply = nameof(FinishWorkFeedback_Apply);

        public const string Custom_Keyboard = nameof(Custom_Keyboard);
        /// <summary>
        /// These literals match their constant names but are written out, so a rename will not
        /// change them.
        /// </summary>
        public const string Custom_Keyboard_Button_0 = "Custom_Keyboard_Button_0";
        public const string Custom_Keyboard_Button_Ok = "Custom_Keyboard_Button_Ok";
	}
}
