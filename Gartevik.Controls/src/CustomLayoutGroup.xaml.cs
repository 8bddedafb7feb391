/*
 * Content view loaded from its XAML. It exposes a bindable two-way Text value and an
 * AdditionalContent slot that forwards to a named element of that XAML.
 */
using System;
using System.ComponentModel;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(true)]
    public partial class CustomLayoutGroup : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomLayoutGroup), string.Empty, BindingMode.TwoWay);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                SetValue(TextProperty, value);
                OnPropertyChanged(nameof(Text));
            }
        }

        /// <summary>
        /// Not bindable: it reads and writes the Content of the additionalContent element that
        /// InitializeComponent creates, so it works only after construction.
        /// </summary>
        public View AdditionalContent
        {
            get { return additionalContent.Content; }
            set { additionalContent.Content = value; }
        }

        public CustomLayoutGroup()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception excp)
            {
                ExceptionHandler.HandleException(excp);
            }
        }
    }
}
