/*
 * Code-behind for a XAML page whose constructor builds the compiled layout and passes any failure
 * to a shared exception handler.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTPView : ContentPageBase
    {
        public OTPView()
        {
            try
            {
                // Loads the XAML-declared controls, so it must run before any named element is
                // used.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
