/*
 * Builds a flyout entry for one tenant outlet, titled with the outlet's name and holding four
 * tabs: home, booking history, pro account settings and alerts. Each tab gets a translated title,
 * a material font icon and the shared flyout style. Each tab's page is created from a DataTemplate
 * when the shell needs it, not when the tab is built. Construction errors go to ExceptionHandler
 * instead of escaping the constructor.
 */
using System;
using Xamarin.Forms;
using Gartevik.Core.Base;
using Gartevik.Core.Helpers;
using Gartevik.Core.Exceptions;

using Gartevik.MobileConsumer.Views;
using Gartevik.Models;

namespace Gartevik.MobileConsumer
{

    public class ProAccountFlyoutItem : FlyoutItem
    {
        public TenantOutlet TenantOutlet { get; set; }

        public ProAccountFlyoutItem(TenantOutlet tenantOutlet, Style flyoutStyle)
        {
            try
            {
                // A null tenantOutlet is still stored here, then reading Name throws, so the item
                // is left without a title or tabs.
                TenantOutlet = tenantOutlet;

                Title = tenantOutlet.Name;
                Icon = "\uDB84\uDDD0";
                Style = flyoutStyle;

                // All four tabs are built before any is added, so a failure in translation or icon
                // setup leaves the item with no tabs rather than a partial set.
                Tab homeTab = new Tab
                {
                    Title = Translator.Translate("PAGE_Home"),
                    Items = { new ShellContent() { ContentTemplate = new DataTemplate(typeof(HomeBackendView))  } },
                    Icon = new MaterialFontImageSource("\uDB81\uDEA1"),
                    Style = flyoutStyle
                };

                Tab queryBookingTab = new Tab
                {
                    Title = Translator.Translate("PAGE_BookingHistory"),
                    Items = { new ShellContent() { ContentTemplate = new DataTemplate(typeof(QueryBookingBackendView)) } },
                    Icon = new MaterialFontImageSource("\uDB80\uDEDA"),
                    Style = flyoutStyle
                };

                Tab settingsTab = new Tab
                {
                    Title = Translator.Translate("PAGE_ProAccountSettings"),
                    Items = { new ShellContent() { ContentTemplate = new DataTemplate(typeof(ProAccountSettingsView)) } },
                    Icon = new MaterialFontImageSource("\uDB81\uDC2D"),
                    Style = flyoutStyle
                };

                Tab alertsTab = new Tab
                {
                    Title = Translator.Translate("PAGE_Alerts"),
                    Items = { new ShellContent() { ContentTemplate = new DataTemplate(typeof(AlertListView)) } },
                    Icon = new MaterialFontImageSource("\uDB80\uDC9A"),
                    Style = flyoutStyle
                };

                // The add order sets the order in which the tabs appear.
                Items.Add(homeTab);
                Items.Add(queryBookingTab);
                Items.Add(settingsTab);
                Items.Add(alertsTab);

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
