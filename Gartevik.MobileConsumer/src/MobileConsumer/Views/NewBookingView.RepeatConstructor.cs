/*
 * Supplies the parameterless constructor for this XAML-compiled page, which only builds the page's
 * controls from its markup.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamForms.Controls;
using Gartevik.Controls.Config;
using Gartevik.Core.Base;
using Gartevik.Core.Enums;
using Gartevik.Core.Helpers;
using Gartevik.Core.Interfaces.Services;
using Gartevik.MobileConsumer.PopUpViews;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.MobileConsumer.Services;
using Gartevik.Shared.DtoModels;
using Gartevik.Shared.DtoModels.RequestResponseModel;
using Application = Xamarin.Forms.Application;
using Button = Xamarin.Forms.Button;
using Calendar = XamForms.Controls.Calendar;

namespace Gartevik.MobileConsumer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewBookingView : ContentPageBase
	{
		public NewBookingView()
		{
			// InitializeComponent creates the element tree declared in the XAML and fills the
			// generated fields for named controls, so any code that uses those controls must run
			// after this call.
			InitializeComponent();
		}
	}
}
