/*
 * Shows a five-star rating whose nullable integer Rating decides which of five star images appear
 * filled. A tap runs CommandStarTapped, which passes the tapped number to SetRating. Setting
 * Rating fires OnRatingChanged, which calls RefreshStars to switch each image between the filled
 * and blank sources. By default the binding runs one way to the source, so the control reports the
 * chosen rating outward rather than reading it in. Errors in these steps go to ExceptionHandler
 * instead of being thrown to the caller.
 */
using System;
using System.Windows.Input;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomRatingBar : ContentView
    {
        #region Constants

        private const string Image_Star_Blank = "star_blank.png";
        private const string Image_Star_Filled = "star_filled.png";

        #endregion Constants

        #region Properties

        /// <summary>
        /// Both star images load once per control instance from resources embedded in this
        /// assembly, and every redraw reuses them.
        /// </summary>
        private ImageSource ImageSource_Star_Blank = ImageSource.FromResource("Gartevik.Controls.Images.star_blank.png", typeof(CustomRatingBar).Assembly);
        private ImageSource ImageSource_Star_Filled = ImageSource.FromResource("Gartevik.Controls.Images.star_filled.png", typeof(CustomRatingBar).Assembly);

        #endregion Properties

        #region Bindable Properties

        /// <summary>
        /// The default value is null and the default mode is OneWayToSource, so a binding that must
        /// push a rating into the control has to ask for another mode explicitly.
        /// </summary>
        public static BindableProperty RatingProperty = BindableProperty.Create("Rating", typeof(int?), typeof(CustomRatingBar), null, propertyChanged: OnRatingChanged, defaultBindingMode: BindingMode.OneWayToSource);

        static void OnRatingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                CustomRatingBar control = bindable as CustomRatingBar;
                if (control != null)
                {
                    // A null value fails the int test, so clearing Rating to null leaves the stars
                    // as they were last drawn instead of blanking them.
                    if (newValue is int)
                    {
                        int rating = (int)newValue;
                        control.RefreshStars();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion Bindable Properties

        #region Properties

        public int? Rating
        {
            get
            {
                return (int?)GetValue(RatingProperty);
            }
            set
            {
                SetValue(RatingProperty, value);
            }
        }

        public ICommand CommandStarTapped
        {
            get
            {
                // Each read builds a new command. Running it with a star number, such as 4, sets
                // Rating to 4.
                return new Command<int>((rating) =>
                {
                    SetRating(rating);
                });
            }
        }

        #endregion Properties

        #region Constructors

        public CustomRatingBar()
        {
            // RefreshStars writes to star1 through star5, which exist only after
            // InitializeComponent, so this call comes first. SetRating(0) moves Rating off its
            // null default and so triggers a redraw through OnRatingChanged. The explicit
            // RefreshStars then draws the all-blank state again.
            InitializeComponent();
            SetRating(0);
            RefreshStars();
        }

        #endregion Constructors

        #region Methods

        public void SetRating(int? rating)
        {
            try
            {
                // The property-changed callback runs only when the value actually differs, so
                // setting the same rating again does not redraw.
                Rating = rating;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void RefreshStars()
        {
            try
            {
                // Values 1 to 5 fill that many stars from the left: 3 fills star1 to star3 and
                // blanks star4 and star5. Null and 0 blank all five. Any other value matches no
                // case and leaves the images unchanged.
                switch (Rating)
                {
                    case 1:
                        star1.Source = ImageSource_Star_Filled;
                        star2.Source = ImageSource_Star_Blank;
                        star3.Source = ImageSource_Star_Blank;
                        star4.Source = ImageSource_Star_Blank;
                        star5.Source = ImageSource_Star_Blank;
                        break;
                    case 2:
                        star1.Source = ImageSource_Star_Filled;
                        star2.Source = ImageSource_Star_Filled;
                        star3.Source = ImageSource_Star_Blank;
                        star4.Source = ImageSource_Star_Blank;
                        star5.Source = ImageSource_Star_Blank;
                        break;
                    case 3:
                        star1.Source = ImageSource_Star_Filled;
                        star2.Source = ImageSource_Star_Filled;
                        star3.Source = ImageSource_Star_Filled;
                        star4.Source = ImageSource_Star_Blank;
                        star5.Source = ImageSource_Star_Blank;
                        break;
                    case 4:
                        star1.Source = ImageSource_Star_Filled;
                        star2.Source = ImageSource_Star_Filled;
                        star3.Source = ImageSource_Star_Filled;
                        star4.Source = ImageSource_Star_Filled;
                        star5.Source = ImageSource_Star_Blank;
                        break;
                    case 5:
                        star1.Source = ImageSource_Star_Filled;
                        star2.Source = ImageSource_Star_Filled;
                        star3.Source = ImageSource_Star_Filled;
                        star4.Source = ImageSource_Star_Filled;
                        star5.Source = ImageSource_Star_Filled;
                        break;
                    case null:
                    case 0:
                        star1.Source = ImageSource_Star_Blank;
                        star2.Source = ImageSource_Star_Blank;
                        star3.Source = ImageSource_Star_Blank;
                        star4.Source = ImageSource_Star_Blank;
                        star5.Source = ImageSource_Star_Blank;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures go to ExceptionHandler and are not rethrown, so a failed redraw raises
                // no exception to the caller.
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion Methods
    }
}
