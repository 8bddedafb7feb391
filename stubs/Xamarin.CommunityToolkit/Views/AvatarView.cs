// Stand-in for the Xamarin.CommunityToolkit package (not served here): only the members Gartevik uses.
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// A round picture of <see cref="Size"/> units across. It shows <see cref="Text"/> (e.g. a
    /// person's initials) and, when <see cref="Source"/> is set, the picture over it.
    /// </summary>
    public class AvatarView : ContentView
    {
        #region Bindable Properties

        /// <summary>Bindable property of <see cref="Size"/>.</summary>
        public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size), typeof(double), typeof(AvatarView), 40d,
            propertyChanged: (bindable, oldValue, newValue) => ((AvatarView)bindable).UpdateSize());

        /// <summary>Bindable property of <see cref="Text"/>.</summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(AvatarView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((AvatarView)bindable)._label.Text = (string)newValue);

        /// <summary>Bindable property of <see cref="Source"/>.</summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(AvatarView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((AvatarView)bindable).UpdateSource());

        #endregion

        #region Private Members

        private readonly Label _label;
        private readonly Image _image;

        #endregion

        #region Public Properties

        /// <summary>Width and height of the avatar in device-independent units (40 by default).</summary>
        public double Size
        {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        /// <summary>The text shown when there is no picture.</summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>The picture; a URL string or file name converts to an ImageSource.</summary>
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        #endregion

        /// <summary>
        /// Builds the text and the picture, one over the other, clipped to a circle.
        /// </summary>
        public AvatarView()
        {
            _label = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap
            };
            _image = new Image { Aspect = Aspect.AspectFill, IsVisible = false };

            var grid = new Grid();
            grid.Children.Add(_label);
            grid.Children.Add(_image);
            Content = grid;

            UpdateSize();
        }

        /// <summary>
        /// Sizes the view, the circle it is clipped to and the text to <see cref="Size"/>.
        /// </summary>
        private void UpdateSize()
        {
            double size = Size;

            WidthRequest = size;
            HeightRequest = size;
            Clip = new EllipseGeometry(new Point(size / 2, size / 2), size / 2, size / 2);
            _label.FontSize = size / 3;
        }

        /// <summary>
        /// Shows the picture over the text when there is one.
        /// </summary>
        private void UpdateSource()
        {
            _image.Source = Source;
            _image.IsVisible = Source != null;
        }
    }
}
