/*
 * Acts as the central exception sink. HandleException classifies an exception, logs it, and may
 * show a dialog or a toast. LogException records an exception by building an ExceptionLog and
 * passing it to the running BaseApp. Both go through InitializeExceptionHandler, which by default
 * logs without a dialog; for network failures it turns logging off and supplies a translated toast
 * instead. Every public path swallows its own errors, so reporting a failure cannot throw back
 * into the caller.
 */
using System;
using System.Net.Http;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Xamarin.Forms;

namespace Gartevik.Core.Exceptions
{
    public static class ExceptionHandler
    {        
        public static void LogException(Exception ex)
        {            
            // we don't want cascading crash, so we go silent
            try
            {
                var isDisplayRequired = true;
                var isLogRequired = true;
                var message = "";
                var title = "";
                var toast = "";

                // Network exceptions come back with isLogRequired false, so they are never
                // recorded here.
                InitializeExceptionHandler(ex, out isDisplayRequired, out isLogRequired, out title, out message, out toast);
                
                if (isLogRequired)
                {
                    AppCenterCrashLog(ex);

                    if (ex.InnerException != null)
                    {
                        // Inner exceptions are logged recursively first, so for an outer exception
                        // wrapping an inner one, the inner record is stored before the outer
                        // record.
                        LogException(ex.InnerException);
                    }

                    // The record goes to BaseApp below, so Application.Current must be a BaseApp.
                    // Otherwise the null reference lands in the outer catch and nothing is stored.
                    var exceptionlog = new ExceptionLog();
                    if (ex.StackTrace != null)
                    {
                        exceptionlog.StackTrace = ex.StackTrace.ToString();
                    }
                    else
                    {
                        exceptionlog.StackTrace = "";
                    }
                    exceptionlog.Message = ex.Message;
                    exceptionlog.LogDate = DateTimeOffset.Now;
                    try
                    {
                        exceptionlog.ExceptionType = ex.GetType().ToString();
                    }
                    catch
                    {
                        exceptionlog.ExceptionType = "";
                    }
                    exceptionlog.IsSynced = false;
                    exceptionlog.SyncedDate = null;
                    exceptionlog.ExtraInfo = "";
                    (Application.Current as Base.BaseApp).LogException(exceptionlog);
                }
            }
            catch { }
        }

        public static void HandleException(this Exception ex)
        {
            try
            {
                var isDisplayRequired = true;
                var isLogRequired = true;
                var message = "";
                var title = "";
                var toast = "";                

                // A network exception yields no log and no dialog, only the toast text.
                InitializeExceptionHandler(ex, out isDisplayRequired, out isLogRequired, out title, out message, out toast);

                if (isLogRequired)
                {
                    LogException(ex);                    
                }

                if (isDisplayRequired)
                {                    
                    CoreMessageDialog.Show(message, title, "OK");
                }

                // The toast text is non-empty only for the network cases set in
                // InitializeExceptionHandler.
                if (toast.Length > 0)
                {
                    CoreMessageDialog.Toast(toast);
                }
            }
            catch { }
        }

        private static void AppCenterCrashLog(Exception ex)
        {
            try
            {
                Functions.GenerateAnalyticsProperties();
            }
            catch { }
        }

        private static void InitializeExceptionHandler(Exception ex, out bool isDisplayRequired, out bool isLogRequired, out string title, out string message, out string toast)
        {
            isDisplayRequired = false;            
            isLogRequired = true;
            title = Translator.Translate("Error");
            message = "";
            toast = "";            

            try
            {
                // network errors
                if (ex is HttpRequestException || ex is System.Net.WebException || ex is System.Net.Sockets.SocketException)
                {
                    // HttpRequestException, WebException and SocketException, or any subclass of
                    // them matched by is, produce only a toast.
                    isDisplayRequired = false;
                    isLogRequired = false;
                    toast = Gartevik.Core.Helpers.Translator.Translate("TOAST_LoadingDataFailed");
                }
            }
            catch { }
        }
    }
}
