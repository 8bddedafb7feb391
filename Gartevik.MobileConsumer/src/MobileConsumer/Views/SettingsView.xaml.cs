/*
 * Builds a page from its compiled XAML and hides the Shell navigation bar and tab bar while the
 * page is shown.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsView : ContentPageBase
    {        
		public SettingsView()
		{
			try
			{
				InitializeComponent();
				Shell.SetNavBarIsVisible(this, false);
				Shell.SetTabBarIsVisible(this, false);
            }
			catch(Exception e)
			{
				// Any failure while building the page or setting bar visibility is caught and
				// passed to the shared handler.
				ExceptionHandler.HandleException(e);
			}			
		}		  
	}
}
