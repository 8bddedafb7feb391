// Stand-in for the Xamanimation package (not served here): only the members Gartevik uses.
using System;
using Xamarin.Forms;

namespace Xamanimation
{
    /// <summary>
    /// Follows the vertical scroll position of the ScrollView it is attached to, as bindable
    /// values (e.g. a header image bound to <see cref="RelativeScrollY"/> for a parallax effect).
    /// Setting <see cref="ScrollY"/> scrolls the view to that position.
    /// </summary>
    public class ScrollViewScrollBehavior : Behavior<ScrollView>
    {
        #region Bindable Properties

        /// <summary>Bindable property of <see cref="ScrollY"/>.</summary>
        public static readonly BindableProperty ScrollYProperty = BindableProperty.Create(nameof(ScrollY), typeof(double), typeof(ScrollViewScrollBehavior), 0d, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((ScrollViewScrollBehavior)bindable).OnScrollYSet((double)newValue));

        /// <summary>Bindable property of <see cref="RelativeScrollY"/>.</summary>
        public static readonly BindableProperty RelativeScrollYProperty = BindableProperty.Create(nameof(RelativeScrollY), typeof(double), typeof(ScrollViewScrollBehavior), 0d, BindingMode.TwoWay);

        #endregion

        #region Private Members

        private ScrollView _scrollView;
        private bool _isScrolling;

        #endregion

        #region Public Properties

        /// <summary>
        /// The vertical scroll offset of the ScrollView. Setting it (e.g. to 0) scrolls the view
        /// there.
        /// </summary>
        public double ScrollY
        {
            get { return (double)GetValue(ScrollYProperty); }
            set { SetValue(ScrollYProperty, value); }
        }

        /// <summary>
        /// The vertical scroll offset relative to the scrollable range: ScrollY held between 0
        /// (top) and the content height less the view height (bottom), so an overscroll bounce
        /// does not move what is bound to it.
        /// </summary>
        public double RelativeScrollY
        {
            get { return (double)GetValue(RelativeScrollYProperty); }
            set { SetValue(RelativeScrollYProperty, value); }
        }

        #endregion

        /// <inheritdoc/>
        protected override void OnAttachedTo(ScrollView bindable)
        {
            base.OnAttachedTo(bindable);

            _scrollView = bindable;
            _scrollView.Scrolled += OnScrolled;
        }

        /// <inheritdoc/>
        protected override void OnDetachingFrom(ScrollView bindable)
        {
            bindable.Scrolled -= OnScrolled;
            _scrollView = null;

            base.OnDetachingFrom(bindable);
        }

        /// <summary>
        /// Copies the ScrollView's new position into the bindable values.
        /// </summary>
        private void OnScrolled(object sender, ScrolledEventArgs e)
        {
            _isScrolling = true;
            try
            {
                ScrollY = e.ScrollY;

                // The bottom limit is known only once the view has been laid out.
                double relativeScrollY = Math.Max(e.ScrollY, 0);
                if (_scrollView.Height > 0)
                    relativeScrollY = Math.Min(relativeScrollY, Math.Max(0, _scrollView.ContentSize.Height - _scrollView.Height));

                RelativeScrollY = relativeScrollY;
            }
            finally
            {
                _isScrolling = false;
            }
        }

        /// <summary>
        /// Scrolls the ScrollView when ScrollY is set from outside (not by a scroll).
        /// </summary>
        private void OnScrollYSet(double scrollY)
        {
            if (_isScrolling || _scrollView == null || _scrollView.ScrollY == scrollY)
                return;

            _ = _scrollView.ScrollToAsync(_scrollView.ScrollX, scrollY, false);
        }
    }
}
