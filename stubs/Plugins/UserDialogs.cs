// Stand-in for Acr.UserDialogs (not served by NuGet here): a loading indicator that only keeps its state
// (shown or not, and its title), which the console host prints and waits on.
namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true);
        void HideLoading();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogsImplementation();
    }

    public class UserDialogsImplementation : IUserDialogs
    {
        private ProgressDialog _current;

        /// <summary>The title of the loader shown now, or null when none is shown.</summary>
        public string ShownTitle => _current?.Title;

        public bool IsLoading => _current != null;

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
        {
            var dialog = new ProgressDialog(this) { Title = title ?? string.Empty };
            if (show) _current = dialog;
            return dialog;
        }

        public void HideLoading() => _current = null;

        private class ProgressDialog : IProgressDialog
        {
            private readonly UserDialogsImplementation _owner;

            public ProgressDialog(UserDialogsImplementation owner) => _owner = owner;

            public string Title { get; set; }

            public void Dispose() => Interlocked.CompareExchange(ref _owner._current, null, this);
        }
    }
}
