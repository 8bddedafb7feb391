/*
 * Code-behind for a page that builds its XAML-defined content and hides the Shell navigation and
 * tab bars, passing any setup exception to a shared handler instead of failing construction.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gartevik.Core.Exceptions;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePinView : ContentPageBase
    {
        public ChangePinView()
        {
            try
            {
                InitializeComponent();

                // These attached properties are set on this page only, so other Shell pages keep
                // their bars.
                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
