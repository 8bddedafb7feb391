/*
 * Loads the shell's compiled XAML layout and passes any exception raised while loading to the
 * shared handler, so construction still completes.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShellBackendView : BaseShell
    {
        public AppShellBackendView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so the shell may come back partly built.
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
