// Stand-in for the Xamarin.Forms.PancakeView package (not served here): only the members Gartevik uses.
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Xamarin.Forms.PancakeView
{
    /// <summary>
    /// A ContentView with a rounded corner for each corner and an optional border. The view is
    /// clipped to the rounded rectangle, so its BackgroundColor and Content take the rounded
    /// shape, and the border is drawn over the outer edge.
    /// </summary>
    public class PancakeView : ContentView
    {
        #region Bindable Properties

        /// <summary>Bindable property of <see cref="CornerRadius"/>.</summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius),
            propertyChanged: (bindable, oldValue, newValue) => ((PancakeView)bindable).UpdateShape());

        /// <summary>Bindable property of <see cref="Border"/>.</summary>
        public static readonly BindableProperty BorderProperty = BindableProperty.Create(nameof(Border), typeof(Border), typeof(PancakeView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((PancakeView)bindable).UpdateShape());

        #endregion

        #region Private Members

        private readonly Path _borderPath;
        private readonly Grid _frame;
        private readonly ContentPresenter _presenter;

        #endregion

        #region Public Properties

        /// <summary>
        /// The radius of each corner (top left, top right, bottom left, bottom right); "20" rounds
        /// all four, "20,20,0,0" only the top ones.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// The line drawn along the rounded edge; null draws none. Set in XAML with
        /// <c>{pc:BorderMarkup Color=Black, Thickness=1}</c>.
        /// </summary>
        public Border Border
        {
            get { return (Border)GetValue(BorderProperty); }
            set { SetValue(BorderProperty, value); }
        }

        #endregion

        /// <summary>
        /// Builds the frame: the Content inside the Padding, the border line over the whole view.
        /// </summary>
        public PancakeView()
        {
            _presenter = new ContentPresenter();
            _borderPath = new Path { InputTransparent = true, WidthRequest = 0, HeightRequest = 0, IsVisible = false };
            _frame = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            _frame.Children.Add(_presenter);
            _frame.Children.Add(_borderPath);

            // The template is laid out inside the Padding; the frame takes the Padding back so the
            // border sits on the outer edge, and the presenter puts it on the Content again.
            ControlTemplate = new ControlTemplate(() => _frame);
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == PaddingProperty.PropertyName)
            {
                Thickness padding = Padding;
                _frame.Margin = new Thickness(-padding.Left, -padding.Top, -padding.Right, -padding.Bottom);
                _presenter.Margin = padding;
            }
        }

        /// <inheritdoc/>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            UpdateShape();
        }

        /// <summary>
        /// Clips the view to its rounded rectangle and redraws the border line to match.
        /// </summary>
        private void UpdateShape()
        {
            if (Width <= 0 || Height <= 0)
                return;

            Clip = new RoundRectangleGeometry(CornerRadius, new Rect(0, 0, Width, Height));

            Border border = Border;
            if (border == null || border.Thickness <= 0)
            {
                _borderPath.IsVisible = false;
                return;
            }

            // The stroke is centred on its line, so the line is drawn half a thickness inside.
            double half = border.Thickness / 2;
            _borderPath.Data = new RoundRectangleGeometry(CornerRadius, new Rect(half, half, Width - border.Thickness, Height - border.Thickness));
            _borderPath.Stroke = new SolidColorBrush(border.Color);
            _borderPath.StrokeThickness = border.Thickness;
            _borderPath.IsVisible = true;
        }
    }
}
