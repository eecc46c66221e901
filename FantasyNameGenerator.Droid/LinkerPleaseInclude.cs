/*
 * References events, properties, methods and constructors of Android widgets, collection and
 * command interfaces, and MvvmCross types, so that the linker keeps them when trimming the app.
 * Binding code reaches these members by name through reflection, which static analysis does not
 * follow. [Preserve(AllMembers = true)] keeps this class and its methods as well.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;
using Android.App;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Console = System.Console;
using ConsoleColor = System.ConsoleColor;
namespace FantasyNameGenerator.Droid
{
    [Preserve(AllMembers = true)]
    public class LinkerPleaseInclude
	{
		/// <summary>
		/// Reading and writing Text inside the Click handler keeps the Click event and both Text
		/// accessors.
		/// </summary>
		public void Include(Button button)
		{
            button.Click += (s, e) => { button.Text = button.Text + ""; };
        }

		public void Include(CheckBox checkBox)
		{
            // Keeps CheckedChange and both accessors of Checked; the Switch and CompoundButton
            // overloads below do the same for their types.
            checkBox.CheckedChange += (sender, args) =>
            {
                checkBox.Checked = !checkBox.Checked;
            };
        }

		public void Include(Switch @switch)
		{
			@switch.CheckedChange += (sender, args) =>
			{
                @switch.Checked = !@switch.Checked;
            };
        }

        /// <summary>
        /// Keeps Click, LongClick and both ContentDescription accessors on the base View.
        /// </summary>
        public void Include(View view)
        {
            view.Click += (s, e) => { view.ContentDescription = view.ContentDescription + "";};
            view.LongClick += (s, e) => { view.ContentDescription = view.ContentDescription + "";};
        }

        /// <summary>
        /// Keeps AfterTextChanged, which text bindings listen to, along with the Text and Hint
        /// accessors.
        /// </summary>
        public void Include(TextView text)
		{
            text.AfterTextChanged += (sender, args) => { text.Text = text.Text + ""; };
            text.Hint = text.Hint + "";
        }

        public void Include(CheckedTextView text)
        {
            text.AfterTextChanged += (sender, args) => { text.Text = text.Text + "";};
            text.Hint = text.Hint + "";
        }

        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (sender, args) => { cb.Checked = !cb.Checked;};
        }

        /// <summary>
        /// Keeps ProgressChanged and both Progress accessors.
        /// </summary>
        public void Include(SeekBar sb)
        {
            sb.ProgressChanged += (sender, args) => { sb.Progress = sb.Progress + 1; };
        }

        /// <summary>
        /// Keeps the CheckedId of the event arguments and the Check method.
        /// </summary>
        public void Include(RadioGroup radioGroup)
        {
            radioGroup.CheckedChange += (sender, args) =>
            {
                radioGroup.Check(args.CheckedId);
            };
        }

        public void Include(RadioButton radioButton)
        {
            radioButton.CheckedChange += (sender, args) =>
            {
                radioButton.Checked = args.IsChecked;
            };
        }

        public void Include(RatingBar ratingBar)
        {
            ratingBar.RatingBarChange += (sender, args) =>
            {
                // Adding 0 still reads and writes Rating, which keeps both accessors.
                ratingBar.Rating = 0 + ratingBar.Rating;
            };
        }

        public void Include(Activity act)
        {
            act.Title = act.Title + "";
        }

        /// <summary>
        /// The interpolated string reads every property of the collection-change arguments, so
        /// their getters are kept.
        /// </summary>
        public void Include(INotifyCollectionChanged changed)
		{
            changed.CollectionChanged += (s, e) =>
            {
                var comparison = $"{e.Action}{e.NewItems}{e.NewStartingIndex}{e.OldItems}{e.OldStartingIndex}";
            };
        }

        /// <summary>
        /// Keeps CanExecuteChanged, CanExecute and Execute on the command interface.
        /// </summary>
        public void Include(ICommand command)
        {
            command.CanExecuteChanged += (s, e) =>
            {
                if (command.CanExecute(null))
                    command.Execute(null);
            };
        }

        /// <summary>
        /// Keeps the parameterless constructor of MvxPropertyInjector.
        /// </summary>
        public void Include(MvxPropertyInjector injector)
        {
            injector = new MvxPropertyInjector();
        }

        public void Include(INotifyPropertyChanged changed)
        {
            changed.PropertyChanged += (sender, e) => { var foo = e.PropertyName; };
        }

        /// <summary>
        /// Keeps both Dispose and the parameterless constructor.
        /// </summary>
        public void Include(MvxTaskBasedBindingContext context)
        {
            context.Dispose();
            new MvxTaskBasedBindingContext().Dispose();
        }

        /// <summary>
        /// Keeps this three-argument constructor and the Mvx.IoCProvider getter.
        /// </summary>
        public void Include(MvxNavigationService service, IMvxViewModelLoader loader, IMvxViewDispatcher viewDispatcher)
        {
            service = new MvxNavigationService(null, viewDispatcher, MvvmCross.Mvx.IoCProvider);
        }


        /// <summary>
        /// Keeps the Console write methods and both ForegroundColor accessors.
        /// </summary>
        public void Include(ConsoleColor color)
        {
            Console.Write("");
            Console.WriteLine("");
            color = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.ForegroundColor = ConsoleColor.Magenta;
            Console.ForegroundColor = ConsoleColor.White;
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.ForegroundColor = ConsoleColor.DarkGray;
        }
    }
}
