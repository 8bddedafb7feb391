/*
 * Shows an article's detail page with Shell's navigation and tab bars hidden. While the page is on
 * screen, it listens for a "ShowHideComments" message from ArticleDetailViewModel. Each message
 * slides the comments panel up or down with a 250 ms animation and flips the view model's
 * IsCommentsVisible flag. The subscription is added when the page appears and removed when it
 * disappears. Exceptions go to ExceptionHandler rather than propagating.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.MobileConsumer.ViewModels;
using Xamanimation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    /// <summary>
    /// The ArticleDetailView class
    /// </summary>
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class ArticleDetailView : ContentPageBase
    {
        /// <summary>
        /// Initializes a new instance of the ArticleDetailView class.
        /// </summary>
        public ArticleDetailView()
        {
            try
            {
                this.InitializeComponent();

                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Setup when appearing
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The subscription only lives between OnAppearing and OnDisappearing, so messages sent
            // while the page is hidden do nothing here.
            MessagingCenter.Subscribe<ArticleDetailViewModel>(this, 
                "ShowHideComments", (sender) =>
            {
                try
                {
                    // isShown is the target state: if the flag is currently false, the panel moves
                    // to TranslateY 0; if true, it moves 1000 units down.
                    bool isShown = !sender.IsCommentsVisible;

                    TranslateToAnimation ShowHideComments = new TranslateToAnimation()
                    {
                        Target = this.pckComments,
                        Duration = "250"
                    };
                    if (isShown)
                        ShowHideComments.TranslateY = 0;
                    else
                        ShowHideComments.TranslateY = 1000;

                    ShowHideComments.Begin();

                    // The flag is flipped only after the animation starts, so the read above sees
                    // the state before this toggle.
                    sender.IsCommentsVisible = !sender.IsCommentsVisible;

                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            });
        }

        /// <summary>
        /// Clean resources when disappear
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                // Removes the handler registered in OnAppearing, so it is not left attached after
                // the page leaves the screen.
                MessagingCenter.Unsubscribe<ArticleDetailViewModel>(this, "ShowHideComments");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
