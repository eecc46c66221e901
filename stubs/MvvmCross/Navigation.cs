// Stand-in for MvvmCross' navigation and presenter (package MvvmCross, which NuGet does not serve here):
// navigation builds the view model through the loader and hands it to the registered presenter.
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    /// <summary>Shows and closes the views of view models; the platform (or the console host) provides it.</summary>
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> Close(IMvxViewModel viewModel);
    }
}

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxViewModelLoader _loader;
        private readonly IMvxViewPresenter _presenter;

        public MvxNavigationService(IMvxViewModelLoader loader, IMvxViewPresenter presenter)
        {
            _loader = loader;
            _presenter = presenter;
        }

        public Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel
            => Show(_loader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), null), presentationBundle);

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>
            => Show(_loader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), param, null), presentationBundle);

        public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default) => _presenter.Close(viewModel);

        private Task<bool> Show(IMvxViewModel viewModel, IMvxBundle presentationBundle)
            => _presenter.Show(new MvxViewModelInstanceRequest(viewModel) { PresentationValues = presentationBundle?.Data });
    }
}
