/*
 * Code-behind for a compiled XAML page whose constructor loads its markup.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingItemView : ContentPageBase
    {
        public BookingItemView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // Not rethrown here, so construction can complete even when markup loading fails.
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
