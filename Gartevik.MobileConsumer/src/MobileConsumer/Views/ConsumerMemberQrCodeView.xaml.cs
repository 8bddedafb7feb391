/*
 * Popup page whose constructor loads its compiled XAML layout and passes any load failure to the
 * shared exception handler.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsumerMemberQrCodeView : PopupPageBase
    {
        public ConsumerMemberQrCodeView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so construction still completes, possibly with an
                // incomplete page.
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
