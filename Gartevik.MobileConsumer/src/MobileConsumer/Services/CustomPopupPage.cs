using System;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Shows a view as a popup over the app; NavigationService.ShowPopupAsync(View, ...) pushes it
    /// as a modal page, and its close button goes back through the navigation service.
    /// </summary>
    public class CustomPopupPage : ContentPage
    {
        private readonly INavigationService _navigationService;

        /// <summary>
        /// A popup that is not full screen is centred with a margin round it; a null background
        /// colour keeps the page's default.
        /// </summary>
        public CustomPopupPage(View content, INavigationService navigationService, bool isFullScreen, bool isCloseVisible, Color? backgroundColor)
        {
            try
            {
                _navigationService = navigationService;
                if (backgroundColor.HasValue)
                {
                    BackgroundColor = backgroundColor.Value;
                }

                var layout = new StackLayout();
                if (isCloseVisible)
                {
                    var closeButton = new Button { Text = Translator.Translate("Cancel"), HorizontalOptions = LayoutOptions.End };
                    closeButton.Clicked += async (sender, e) => await _navigationService.GoBackAsync();
                    layout.Children.Add(closeButton);
                }
                layout.Children.Add(content);

                if (!isFullScreen)
                {
                    layout.VerticalOptions = LayoutOptions.Center;
                    Padding = new Thickness(20);
                }
                Content = layout;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
