/*
 * Slides a filter panel out of view when the list scrolls down and back when it scrolls up or the
 * page reappears, sending any exception to ExceptionHandler.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class QueryAccountingTransactionView : ContentPageBase {
		public QueryAccountingTransactionView () {
			try {
				InitializeComponent ();

				Shell.SetNavBarIsVisible (this, false);
			} catch (Exception ex) {
				ExceptionHandler.HandleException (ex);
			}
		}

		protected override void OnAppearing () {
			try {
				base.OnAppearing ();

				// Puts the filter back at rest on each appearance, even if it was hidden on
				// leaving.
				gridFilter.TranslateTo (0, 0, 250);
			} catch (Exception ex) {
				ExceptionHandler.HandleException (ex);
			}
		}

		void collectionView_Scrolled (System.Object sender, Xamarin.Forms.ItemsViewScrolledEventArgs e) {
			try {
				// Only starts a slide when the panel sits exactly at 0 or -200, so scroll events
				// during a running animation are ignored.
				if (e.VerticalDelta > 0 && gridFilter.TranslationY == 0) {
					gridFilter.TranslateTo (0, -200, 250);
				} else if (e.VerticalDelta < 0 && gridFilter.TranslationY == -200) {
					gridFilter.TranslateTo (0, 0, 250);
				}
			} catch (Exception ex) {
				ExceptionHandler.HandleException (ex);
			}
		}
	}
}
