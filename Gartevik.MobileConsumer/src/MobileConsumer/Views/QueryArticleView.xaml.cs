/*
 * Builds a Xamarin.Forms page from its compiled XAML and hides the Shell navigation bar, passing
 * any setup exception to ExceptionHandler.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueryArticleView : ContentPageBase
    {
        /// <summary>
        /// constructor, init components
        /// </summary>
        public QueryArticleView()
        {
            try
            {
                InitializeComponent();
                Shell.SetNavBarIsVisible(this, false);
            }
            catch (Exception e)
            {
                // Not rethrown, so the page still gets constructed, possibly without its controls
                // or with the bar showing.
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
