/*
 * Code-behind for a booking popup page that dims a background box and slides a participant detail
 * panel in response to view-model messages. The constructor builds two storyboards that move the
 * background between opacity 0 and 0.5. OnAppearing subscribes to "ShowHideParticipant", which
 * slides the detail grid and fades the background to match, and to "ForceExpanderResize", which
 * re-measures two expanders. OnDisappearing removes both subscriptions. Each step catches its own
 * exceptions and passes them to ExceptionHandler.
 */
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Pages;
using System;
using Gartevik.Controls;
using Gartevik.Core.Animations;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gartevik.Shared;
using Newtonsoft.Json;
using System.Net.Http;
using Gartevik.MobileConsumer.ViewModels;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewBookingPopupView : ContentPageBase
    {
        /// <summary>
        /// Both storyboards are replaced in the constructor, so these initial instances are only
        /// placeholders until then.
        /// </summary>
        public StoryBoard BackgroundFadeInStoryboard { get; set; } = new StoryBoard();

        public StoryBoard BackgroundFadeOutStoryboard { get; set; } = new StoryBoard();

        /**************************************************/
        public NewBookingPopupView () : base()
        {
            try
            {
                InitializeComponent();

                // The participant rows are built in code (NewBookingPopupView.ParticipantTemplate).
                BindableLayout.SetItemTemplate(layoutParticipants, CreateParticipantItemTemplate());

                // Duration in milliseconds for the animated step of each fade; the animations take
                // it as a string.
                int animationDuration = 200;

                // Background - FadeIn
                BackgroundFadeInStoryboard = new StoryBoard();
                BackgroundFadeInStoryboard.Target = backgroundBoxView;

                // This zero-duration first step snaps the box to fully transparent, so a fade-in
                // starts from 0 whatever opacity an earlier fade left behind.
                BackgroundFadeInStoryboard.Animations.Add(new FadeToAnimation()
                {
                    Opacity = 0,
                    Duration = "0"
                });

                // Then over 200 ms it fades up to 0.5, half-dimming the page behind the panel.
                BackgroundFadeInStoryboard.Animations.Add(new FadeToAnimation()
                {
                    Opacity = 0.5,
                    Duration = animationDuration.ToString()
                });

                // Background - FadeOut
                BackgroundFadeOutStoryboard = new StoryBoard();
                BackgroundFadeOutStoryboard.Target = backgroundBoxView;

                // This mirrors the fade-in: it snaps to 0.5 first, so the fade-out always runs 0.5
                // to 0 over the same 200 ms.
                BackgroundFadeOutStoryboard.Animations.Add(new FadeToAnimation()
                {
                    Opacity = 0.5,
                    Duration = "0"
                });

                BackgroundFadeOutStoryboard.Animations.Add(new FadeToAnimation()
                {
                    Opacity = 0,
                    Duration = animationDuration.ToString()
                });
            }
            catch (Exception ex)
            {
                // A failure here is reported and not rethrown, so the page can still be built with
                // some of its setup incomplete.
                ExceptionHandler.HandleException(ex);
            }
        }

        /**************************************************/
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Show/Hide Participant
                MessagingCenter.Subscribe<NewBookingPopupViewModel>(this, "ShowHideParticipant", (sender) =>
                {
                    try
                    {
                        // ParticipantDetail - slide down to hide / slide up to show
                        bool animationUp = sender.IsParticipantDetailVisible;

                        // A fresh animation is built for each message, lasting 250 ms, aimed at
                        // the detail grid.
                        Xamanimation.TranslateToAnimation gridParticipantDetailTranslateAnimation = new Xamanimation.TranslateToAnimation()
                        {
                            Target = gridParticipantDetail,
                            Duration = "250"
                        };

                        // The view model's flag decides direction: visible returns the grid to its
                        // laid-out position (TranslateY 0), hidden moves it 1000 units down.
                        if (animationUp)
                        {
                            gridParticipantDetailTranslateAnimation.TranslateY = 0;

                            // The fade is not awaited, since the method is async void, so dimming
                            // and sliding run at the same time.
                            FadeInBackground();
                        }
                        else
                        {
                            gridParticipantDetailTranslateAnimation.TranslateY = 1000;

                            FadeOutBackground();
                        }

                        gridParticipantDetailTranslateAnimation.Begin();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                });


                // Expanders
                MessagingCenter.Subscribe<NewBookingPopupViewModel>(this, "ForceExpanderResize", (sender) =>
                {
                    try
                    {
                        // Forces each expander to measure its content again, so it resizes after
                        // that content changes.
                        expanderParticipants.ForceUpdateSize();
                        expanderAccessories.ForceUpdateSize();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /**************************************************/
        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();

                // Both subscriptions are removed here, matching their setup in OnAppearing. This
                // stops messages from reaching the page after it is hidden.
                MessagingCenter.Unsubscribe<NewBookingPopupViewModel>(this, "ShowHideParticipant");
                MessagingCenter.Unsubscribe<NewBookingPopupViewModel>(this, "ForceExpanderResize");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /**************************************************/
        public async void FadeInBackground()
        {
            try
            {
                // The box catches touches as soon as the fade starts, so the page behind it cannot
                // be tapped while dimmed.
                backgroundBoxView.InputTransparent = false;
                // The storyboard is reset before it starts, so it can run again after an earlier
                // run.
                await BackgroundFadeInStoryboard.Reset();
                await BackgroundFadeInStoryboard.Begin();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /**************************************************/
        public async void FadeOutBackground()
        {
            try
            {
                // Touches pass through the box again before the fade-out starts, so the page is
                // usable during the 200 ms fade.
                backgroundBoxView.InputTransparent = true;
                await BackgroundFadeOutStoryboard.Begin();
                // Here the reset comes after the run, so the next fade-out starts from a fresh
                // storyboard.
                await BackgroundFadeOutStoryboard.Reset();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
