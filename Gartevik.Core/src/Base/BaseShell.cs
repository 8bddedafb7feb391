/*
 * Lets a view model block the hardware back button: if the current section's page is bound to a
 * ViewModelBase with IsHardwareBackButtonDisabled set, true is returned to consume the press.
 */
using System;
using Xamarin.Forms;

namespace Gartevik.Core.Base
{
    public class BaseShell : Shell
    {
        protected override bool OnBackButtonPressed()
        {
            try
            {
                {
                    // Any failure in this lookup is swallowed and the default back handling runs.
                    ViewModelBase vmb = ((IShellSectionController)this.CurrentItem.CurrentItem).PresentedPage.BindingContext as ViewModelBase;
                    if (vmb != null)
                    {
                        if (vmb.IsHardwareBackButtonDisabled)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception) { }

            return base.OnBackButtonPressed();
        }
    }
}
