// Stand-in for FormsAppCompatActivity of the Xamarin.Forms Android platform: the activity that hosts a
// Xamarin.Forms Application. LoadApplication makes the app current and joins it to this activity's
// lifecycle (start, sleep, resume), shows its pages (appearing, renderers) and hands it the back key.
using System.Linq;
using AndroidX.AppCompat.App;
using XApplication = Xamarin.Forms.Application;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        XApplication _application;
        Page _shownPage;
        bool _started;
        bool _paused;

        /// <summary>
        /// Runs <paramref name="application"/> in this activity. Its OnStart follows when the
        /// activity starts.
        /// </summary>
        protected void LoadApplication(XApplication application)
        {
            _application = application;
            XApplication.Current = application;
            Platform.Attach(application, this);

            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(XApplication.MainPage))
                {
                    ShowTopPage();
                }
            };
            application.ModalPushed += (sender, e) => ShowTopPage();
            application.ModalPopped += (sender, e) => ShowTopPage();
            ShowTopPage();
        }

        /// <summary>
        /// The page in front (the top modal page, else the main page) gets Appearing, and the one
        /// it replaces Disappearing.
        /// </summary>
        void ShowTopPage()
        {
            // A Shell shows its own modal pages.
            var mainPage = _application?.MainPage;
            var top = mainPage is Shell ? mainPage : mainPage?.Navigation.ModalStack.LastOrDefault() ?? mainPage;
            if (top == _shownPage)
            {
                return;
            }

            _shownPage?.SendDisappearing();
            _shownPage = top;
            _shownPage?.SendAppearing();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application != null && !_started)
            {
                _started = true;
                _application.SendStart();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (_application != null && _started && !_paused)
            {
                _paused = true;
                _application.SendSleep();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_application != null && _paused)
            {
                _paused = false;
                _application.SendResume();
            }
        }

        /// <summary>
        /// The back key goes to the page in front first; a modal page that does not handle it is
        /// closed, and only a main page that does not handle it closes the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            var mainPage = _application?.MainPage;
            if (mainPage == null)
            {
                base.OnBackPressed();
                return;
            }

            var modal = mainPage.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                {
                    mainPage.Navigation.PopModalAsync();
                }
                return;
            }

            if (!mainPage.SendBackButtonPressed())
            {
                base.OnBackPressed();
            }
        }
    }
}
