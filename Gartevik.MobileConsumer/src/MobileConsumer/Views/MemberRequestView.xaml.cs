/*
 * Sets up a page whose three bindable layouts get item templates built in code and hides its
 * navigation bar, logging any setup error before rethrowing it.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.Views
{
    public partial class MemberRequestView : ContentPageBase
    {
        public MemberRequestView()
        {
            try
            {
                // Must run first, since it creates the named layouts from the XAML that the
                // following calls use.
                InitializeComponent();

                // The membership, age group and price rows are built in code
                // (MemberRequestView.MembershipTemplate, .AgeGroupTemplate and .PriceTemplate).
                BindableLayout.SetItemTemplate(layoutMemberships, CreateMembershipTemplate());
                // Xamarin.Forms calls LoadDataTemplate once for each item to build that row's
                // view.
                BindableLayout.SetItemTemplate(layoutAgeGroups, new DataTemplate(LoadDataTemplate));
                BindableLayout.SetItemTemplate(layoutPrices, CreateMemberPriceTemplate());

                NavigationPage.SetHasNavigationBar(this, false);
            }
            catch (Exception ex) {
                // Logged, then rethrown, so construction still fails for the caller.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
