using System;
using System.Windows.Input;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;

namespace Gartevik.Controls
{
    /// <summary>
    /// Entry with a rounded, bordered background and inner padding (drawn by the platform
    /// renderer), select-all on focus, and a command run on every text change.
    /// </summary>
    public class CustomEntry : Entry
    {
        #region Bindable Properties

        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(CustomEntry), 0d);

        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(double), typeof(CustomEntry), 0d);

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomEntry), Color.Transparent);

        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(CustomEntry), new Thickness(5));

        public static readonly BindableProperty SelectAllOnFocusProperty = BindableProperty.Create(nameof(SelectAllOnFocus), typeof(bool), typeof(CustomEntry), false);

        public static readonly BindableProperty CommandTextChangedProperty = BindableProperty.Create(nameof(CommandTextChanged), typeof(ICommand), typeof(CustomEntry), null);

        #endregion

        #region Properties

        /// <summary>
        /// Corner radius of the background, in device-independent units.
        /// </summary>
        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// Width of the border line, in device-independent units; 0 draws none.
        /// </summary>
        public double BorderThickness
        {
            get => (double)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        /// <summary>
        /// Space between the border and the text.
        /// </summary>
        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        /// <summary>
        /// When true, focusing the entry selects its whole text.
        /// </summary>
        public bool SelectAllOnFocus
        {
            get => (bool)GetValue(SelectAllOnFocusProperty);
            set => SetValue(SelectAllOnFocusProperty, value);
        }

        /// <summary>
        /// Run with the new text each time the text changes.
        /// </summary>
        public ICommand CommandTextChanged
        {
            get => (ICommand)GetValue(CommandTextChangedProperty);
            set => SetValue(CommandTextChangedProperty, value);
        }

        #endregion

        #region Constructor

        public CustomEntry()
        {
            try
            {
                TextChanged -= CustomEntry_TextChanged;
                TextChanged += CustomEntry_TextChanged;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw;
            }
        }

        #endregion

        #region Methods

        private void CustomEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (CommandTextChanged != null && CommandTextChanged.CanExecute(e.NewTextValue))
                {
                    CommandTextChanged.Execute(e.NewTextValue);
                }
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        #endregion
    }
}
