using System;
using Acr.UserDialogs;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// The app's name for Core's CoreMessageDialog; it adds the toast form the app calls, with the
    /// position named toastPosition.
    /// </summary>
    public class MessageDialog : CoreMessageDialog
    {
        public static void Toast(string text, ToastPosition toastPosition = ToastPosition.Top)
        {
            try
            {
                CoreMessageDialog.Toast(text, position: toastPosition);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
