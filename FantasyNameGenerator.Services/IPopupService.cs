/*
 * Declares the popup and message operations that callers use without touching platform views:
 * dialogs with one or two buttons, toasts, snackbars, checkbox and radio list dialogs, and one- or
 * two-field input dialogs. The input dialogs take parameterless Action callbacks, and the only
 * members here that hold text are the InputText_1 and InputText_2 properties.
 */
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;

namespace FantasyNameGenerator.Services
{
    public interface IPopupService
    {
        string InputText_1 { get; set; }
        string InputText_2 { get; set; }

        void ShowPopup(string title, string content, string firstButtonText, Action firstButtonAction, string secondButtonText = null, Action secondButtonAction = null, bool isCancelable = true);

        void ShowToast(string message, bool isLongToastLength = false);

        void ShowSnackBar(object view, string message, int lengthIndefinite, string actionText = "", Action action = null);

        void DismissSnackBar();

        void ShowCheckBoxPopup(string title, List<CheckBoxModel> items, Action actionSave, Action actionCancel);

        void ShowRadioGroupPopup(string title, List<RadioModel> items,Action actionSave, Action actionCancel);

        void ShowInputPopup(string title, string hint, Action buttonAction, InputType inputType, string inputText = "");

        void ShowInputPopup2(string title, string firstHint, string secondHint, Action buttonAction, InputType firstInputType, InputType secondInputType, string firstInputText = "", string secondInputText = "");
    }
}
