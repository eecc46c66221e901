/*
 * Shows Android dialogs, toasts and snackbars for IPopupService, always on
 * Platform.CurrentActivity. Each public method logs a trace and then posts its work to the UI
 * thread inside a try block that logs exceptions instead of throwing them, so each method returns
 * before anything appears on screen. Methods that display something skip the final Show when the
 * activity is finishing. Dialogs get an OnShowListener that colours their buttons and, for input
 * dialogs, focuses a field and opens the keyboard. Input dialogs hand back their text through
 * InputText_1 and InputText_2, and choice dialogs write selections straight into the model lists
 * passed in.
 */
using Android.App;
using Android.Graphics;
using Android.Widget;
using AndroidX.Core.Content;
using Google.Android.Material.Dialog;
using Google.Android.Material.Snackbar;
using Microsoft.Maui.ApplicationModel;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using FantasyNameGenerator.Services;
using Microsoft.Extensions.Logging;
using MvvmCross;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.OS;
using Android.Views.InputMethods;
using AndroidX.AppCompat.App;
using System;
using System.Collections.Generic;
using System.Linq;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using InputType = FantasyNameGenerator.Models.Enums.InputType;

namespace FantasyNameGenerator.Droid.Services
{
    public class PopupService : IPopupService
    {
        /// <summary>
        /// Styling happens here because AlertDialog buttons are only created once the dialog is
        /// shown; before that, GetButton returns null.
        /// </summary>
        class OnShowListener : Java.Lang.Object, IDialogInterfaceOnShowListener
        {
            private readonly ILogger _logger;
            private readonly AlertDialog _alertDialog;
            private readonly EditText _editText;

            public string TAG { get; } = typeof(OnShowListener).Name;

            /// <summary>
            /// editText is optional; when it is given, the field gets focus and the soft keyboard
            /// as soon as the dialog shows.
            /// </summary>
            public OnShowListener(AlertDialog alertDialog, ILogger logger, EditText editText = null)
            {
                _alertDialog = alertDialog;
                _logger = logger;
                _editText = editText;
            }

            public void OnShow(IDialogInterface dialog)
            {
                _logger.LogTrace($"{TAG}.{nameof(OnShow)}");

                try
                {
                    var activity = Platform.CurrentActivity;

                    // A button can be missing, for example when ShowPopup has no second button,
                    // which is why both are null-checked.
                    var positiveButton = _alertDialog.GetButton((int)DialogButtonType.Positive);
                    var negativeButton = _alertDialog.GetButton((int)DialogButtonType.Negative);
                    var softInput = activity.GetSystemService(Android.Content.Context.InputMethodService) as InputMethodManager;

                    if (positiveButton != null)
                    {
                        positiveButton.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(activity, Resource.Color.colorAccent))));
                    }

                    if (negativeButton != null)
                    {
                        negativeButton.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(activity, Resource.Color.colorPrimaryText))));
                    }

                    if (_editText != null)
                    {
                        _editText.RequestFocus();
                        // Puts the cursor after any prefilled text, so typing adds to it rather
                        // than inserting at the start.
                        _editText.SetSelection(_editText.Text.Length);
                        softInput.ShowSoftInput(_editText, ShowFlags.Implicit);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "");
                }
            }
        }

        private readonly ILogger _logger;
        /// <summary>
        /// Only the most recent toast and snackbar are kept, so a new call can cancel or dismiss
        /// the previous one before replacing it.
        /// </summary>
        private Android.Widget.Toast toast;
        private Snackbar snackBar;

        /// <summary>
        /// Results of the input dialogs. They are set just before the OK action runs, so read them
        /// inside that action.
        /// </summary>
        public string InputText_1 { get; set; }
        public string InputText_2 { get; set; }
        /// <summary>
        /// Read again on every access, so each call targets whichever activity is current at that
        /// moment.
        /// </summary>
        public Activity Context => Platform.CurrentActivity;
        public string TAG => GetType().Name;

        public PopupService()
        {
            var loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = loggerFactory.CreateLogger(GetType().Name);
        }

        /// <summary>
        /// firstButtonText is required and uppercased. The negative button is added only when both
        /// secondButtonText and secondButtonAction are given. With isCancelable false, the back
        /// button and taps outside the dialog do not close it.
        /// </summary>
        public void ShowPopup(string title, string content, string firstButtonText, Action firstButtonAction, string secondButtonText, Action secondButtonAction, bool isCancelable = true)
        {
            _logger.LogTrace($"{TAG}.{nameof(ShowPopup)}");

            Context.RunOnUiThread(() =>
            {
                try
                {
                    var builder = new MaterialAlertDialogBuilder(Context, Resource.Style.MaterialAlertDialog)
                        .SetTitle(title)
                        .SetMessage(content)
                        .SetPositiveButton(firstButtonText.ToUpper(), (s, e) => firstButtonAction.Invoke())
                        .SetCancelable(isCancelable);

                    if (!string.IsNullOrEmpty(secondButtonText) && secondButtonAction != null)
                    {
                        builder.SetNegativeButton(secondButtonText.ToUpper(), (s, e) => secondButtonAction.Invoke());
                    }

                    var alert = builder.Create();
                    alert.SetOnShowListener(new OnShowListener(alert, _logger));

                    // Showing a window on a finishing activity fails, so in that case the dialog
                    // is built but never shown.
                    if (!Context.IsFinishing)
                    {
                        alert.Show();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "");
                }
            });
        }
        public void ShowToast(string message, bool isLongDuration = false)
        {
            _logger.LogTrace($"{TAG}.{nameof(ShowToast)}");

            Context.RunOnUiThread(() =>
            {
                try
                {
                    // Cancelling the previous toast makes rapid calls replace the message on
                    // screen instead of queueing it.
                    toast?.Cancel();
                    toast = Android.Widget.Toast.MakeText(Context, message, isLongDuration ? ToastLength.Long : ToastLength.Short);
                    
                    if (!Context.IsFinishing)
                    {
                        toast.Show();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "");
                }
            });
        }

        /// <summary>
        /// view must be an Android View; any other type fails the cast below, and the error is
        /// caught and logged. lengthIndefinite goes straight to Snackbar.Make as the duration. An
        /// action button is added only when action is non-null.
        /// </summary>
        public void ShowSnackBar(object view, string message, int lengthIndefinite, string actionText = "", Action action = null)
        {
            _logger.LogTrace($"{TAG}.{nameof(ShowSnackBar)}");

            Context.RunOnUiThread(() =>
            {
                try
                {
                    // A previous snackbar is dismissed first, so only one is on screen at a time.
                    snackBar?.Dismiss();

                    snackBar = Snackbar.Make((Android.Views.View)view, message, lengthIndefinite);

                    if (action != null)
                    {
                        snackBar.SetAction(actionText.ToUpper(), (s) => action.Invoke());
                    }

                    if (!Context.IsFinishing)
                    {
                        snackBar.Show();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "");
                }
            });
        }

        /// <summary>
        /// Dismisses the last snackbar created by ShowSnackBar; does nothing if none has been shown
        /// yet.
        /// </summary>
        public void DismissSnackBar()
        {
            _logger.LogTrace($"{TAG}.{nameof(DismissSnackBar)}");

            Context.RunOnUiThread(() =>
            {
                try
                {
                    snackBar?.Dismiss();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "");
                }
            });
        }

        /// <summary>
        /// Ticks are written into filters as the user toggles them, before OK or CANCEL is pressed,
        /// and actionCancel does not undo those changes here.
        /// </summary>
        public void ShowCheckBoxPopup(string title, List<CheckBoxModel> filters, Action actionSave, Action actionCancel)
        {
            _logger.LogTrace($"{TAG}.{nameof(ShowCheckBoxPopup)}");

            Context.RunOnUiThread(() =>
            {
                try
                {
                    var builder = new MaterialAlertDialogBuilder(Context, Resource.Style.MaterialAlertDialog);

                    builder.SetTitle(title);
                    // Labels and initial checks both come from filters in list order, so the row
                    // index maps straight back to the list.
                    var dialog = builder.SetMultiChoiceItems(filters.Select(x => GetHtmlText(x.Name)).ToArray(), filters.Select(x => x.IsChecked).ToArray(), new EventHandler<DialogMultiChoiceClickEventArgs>((s, e) =>
                        {
                            // e.Which is the tapped row index, e.g. tapping the third row updates
                            // filters[2].
                            filters.ElementAt(e.Which).IsChecked = e.IsChecked;
                        }))
                        .SetPositiveButton("OK", new EventHandler<DialogClickEventArgs>((s, e) => actionSave.Invoke()))
                        .SetNegativeButton("CANCEL", new EventHandler<DialogClickEventArgs>((s, e) => actionCancel.Invoke()))
                        .Create();


                    dialog.SetOnShowListener(new OnShowListener(dialog, _logger));

                    if (!Context.IsFinishing)
                    {
                        dialog.Show();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "");
                }
            });
        }

        /// <summary>
        /// Opens with the first item whose IsSelected is true checked. FindIndex returns -1 when no
        /// item is selected, and the list then shows no checked row.
        /// </summary>
        public void ShowRadioGroupPopup(string title, List<RadioModel> items, Action actionSave, Action actionCancel)
        {
            _logger.LogTrace($"{TAG}.{nameof(ShowRadioGroupPopup)}");

            Context.RunOnUiThread(() =>
            {
                try
                {
                    var builder = new MaterialAlertDialogBuilder(Context, Resource.Style.MaterialAlertDialog);

                    builder.SetTitle(title);
                    var dialog = builder.SetSingleChoiceItems(items.Select(x => GetHtmlText(x.Name)).ToArray(),
                        items.FindIndex(x => x.IsSelected), new EventHandler<DialogClickEventArgs>((s, e) =>
                        {
                            // Clearing every flag before setting the tapped one leaves exactly one
                            // item selected. As in the checkbox dialog, this happens before OK or
                            // CANCEL is pressed.
                            for (int i = 0; i < items.Count; i++)
                            {
                                items[i].IsSelected = false;
                            }
                            items.ElementAt(e.Which).IsSelected = true;
                        }))
                        .SetPositiveButton("OK", new EventHandler<DialogClickEventArgs>((s, e) => actionSave.Invoke()))
                        .SetNegativeButton("CANCEL", new EventHandler<DialogClickEventArgs>((s, e) => actionCancel.Invoke()))
                        .Create();

                    dialog.SetOnShowListener(new OnShowListener(dialog, _logger));

                    if (!Context.IsFinishing)
                    {
                        dialog.Show();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "");
                }
            });
        }

        /// <summary>
        /// Single-field input dialog: inputText prefills the field, and inputType picks the
        /// keyboard through GetInputType.
        /// </summary>
        public void ShowInputPopup(string title, string hint, Action buttonAction, InputType inputType, string inputText = "")
        {
            _logger.LogTrace($"{TAG}.{nameof(ShowInputPopup)}");

            Context.RunOnUiThread(() =>
            {
                try
                {
                    var layout = LayoutInflater.From(Context).Inflate(Resource.Layout.input_popup, null);
                    layout.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.desInputLayout).Hint = hint;
                    var editText = layout.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.editText);
                    editText.Text = inputText;
                    editText.InputType = GetInputType(inputType);

                    var dialog = new MaterialAlertDialogBuilder(Context, Resource.Style.MaterialAlertDialog)
                        .SetTitle(title)
                        .SetView(layout)
                        .SetPositiveButton("OK", (s, e) =>
                        {
                            // Text is copied into InputText_1 before buttonAction runs, so the
                            // action can read it.
                            InputText_1 = editText.Text;
                            buttonAction.Invoke();
                            ((AlertDialog)s).Hide();
                        })
                        .SetNegativeButton("CANCEL", (s, e) => ((AlertDialog)s).Cancel())
                        .Create();

                    // Passing editText makes the show listener focus the field and raise the
                    // keyboard.
                    dialog.SetOnShowListener(new OnShowListener(dialog, _logger, editText));

                    if (!Context.IsFinishing)
                    {
                        dialog.Show();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "");
                }
            });
        }

        /// <summary>
        /// Two-field version of ShowInputPopup. Each field gets its own hint, input type and
        /// prefilled text.
        /// </summary>
        public void ShowInputPopup2(string title, string firstHint, string secondHint, Action buttonAction, InputType firstInputType,
               InputType secondInputType, string firstInputText = "", string secondInputText = "")
        {
            _logger.LogTrace($"{TAG}.{nameof(ShowInputPopup2)}");

            Context.RunOnUiThread(() =>
            {
                try
                {
                    var layout = LayoutInflater.From(Context).Inflate(Resource.Layout.input_popup_two, null);
                    layout.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.firstInputLayout).Hint = firstHint;
                    layout.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.secondInputLayout).Hint = secondHint;
                    var editText_1 = layout.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.editText_1);
                    editText_1.Text = firstInputText;
                    editText_1.InputType = GetInputType(firstInputType);
                    var editText_2 = layout.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.editText_2);
                    editText_2.Text = secondInputText;
                    editText_2.InputType = GetInputType(secondInputType);

                    var dialog = new MaterialAlertDialogBuilder(Context, Resource.Style.MaterialAlertDialog)
                        .SetTitle(title)
                        .SetView(layout)
                        .SetPositiveButton("OK", (s, e) =>
                        {
                            // Both values are stored before buttonAction runs, so the action sees
                            // the pair together.
                            InputText_1 = editText_1.Text;
                            InputText_2 = editText_2.Text;
                            buttonAction.Invoke();
                            ((AlertDialog)s).Hide();
                        })
                        .SetNegativeButton("CANCEL", (s, e) => ((AlertDialog)s).Cancel())
                        .Create();

                    // Only the first field gets focus and the keyboard when the dialog opens.
                    dialog.SetOnShowListener(new OnShowListener(dialog, _logger, editText_1));

                    if (!Context.IsFinishing)
                    {
                        dialog.Show();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "");
                }
            });
        }

        /// <summary>
        /// Maps the shared enum to Android flags: Decimal allows digits and a decimal point, Number
        /// allows digits only, and any other value gives text with sentence capitalisation.
        /// </summary>
        private InputTypes GetInputType(InputType inputType)
        {
            _logger.LogTrace($"{TAG}.{nameof(GetInputType)}");

            switch (inputType)
            {
                case InputType.Decimal: return InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                case InputType.Number: return InputTypes.ClassNumber;
                default: return InputTypes.ClassText | InputTypes.TextFlagCapSentences;
            }
        }

        /// <summary>
        /// Wraps each list label in a font colour tag and parses it as HTML, so labels can also
        /// carry markup of their own.
        /// </summary>
        private ISpanned GetHtmlText(string text)
        {
            // From API level N the overload with a legacy mode flag is used; older versions only
            // have the single-argument form.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                return Html.FromHtml("<font color='#ffffff'>" + text + "</font>", FromHtmlOptions.ModeLegacy);

            }
            return Html.FromHtml("<font color='#ffffff'>" + text + "</font>");
        }
    }
}
