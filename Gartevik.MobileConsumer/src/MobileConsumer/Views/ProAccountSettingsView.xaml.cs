using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProAccountSettingsView : ContentPageBase
    {
        /// <summary>
        /// Code-behind for the professional account settings page.
        /// </summary>
        public ProAccountSettingsView()
        {
            // Any exception from building the XAML goes to the shared handler, so the page can end
            // up constructed but not fully built.
            try
            {
                this.InitializeComponent();

                // The service, time off and member rows are built in code
                // (ProAccountSettingsView.ServiceAndTimeOffTemplates, .MemberTemplate).
                BindableLayout.SetItemTemplate(layoutBookingItems, CreateBookingItemTemplate());
                BindableLayout.SetItemTemplate(layoutTimeOffs, CreateTimeOffTemplate());
                BindableLayout.SetItemTemplate(layoutMembers, new DataTemplate(new MemberTemplateLoader { parentValues = new object[] { layoutMembers, this } }.LoadDataTemplate));
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        /// <summary>
        /// Member row loader (ProAccountSettingsView.MemberTemplate): the elements above the row, innermost
        /// first, and the page, whose name scope holds "proAccountSettingView".
        /// </summary>
        private sealed partial class MemberTemplateLoader
        {
            internal object[] parentValues;
        }
    }
}
