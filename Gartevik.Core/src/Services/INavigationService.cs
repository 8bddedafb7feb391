using System.Threading.Tasks;
using Gartevik.Core.Base;

namespace Gartevik.Core.Services
{
    /// <summary>
    /// Page navigation by view model: the app's NavigationService finds the page of each view
    /// model and pushes it, modally or not, or goes back.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Sets the app's first page.
        /// </summary>
        Task InitializeAsync();

        Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase;

        Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;

        Task NavigateToModalAsync<TViewModel>() where TViewModel : ViewModelBase;

        Task NavigateToModalAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;

        Task GoBackAsync(object parameter = null, bool isAnimated = true);

        Task RemoveBackStackAsync();

        /// <summary>
        /// The app shell when it is on screen, else null.
        /// </summary>
        BaseShell GetShell();

        /// <summary>
        /// Shows the shell item or section with the given route.
        /// </summary>
        void SetCurrentShellItem(string route);
    }
}
