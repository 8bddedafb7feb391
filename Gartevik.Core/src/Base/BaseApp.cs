using System;
using System.Threading.Tasks;
using Gartevik.Core.Exceptions;
using Gartevik.Core.LocalDatabases;
using Xamarin.Forms;

namespace Gartevik.Core.Base
{
    /// <summary>
    /// Base Application, implement this class in your App.xaml.cs
    /// </summary>
    public class BaseApp : Application
    {
        /// <summary>
        /// ExceptionLogsDatabase that manages logs
        /// </summary>
        public static ExceptionLogDatabase ExceptionLogDatabase;

        /// <summary>
        /// UserId
        /// </summary>
        public int UserID { get; }

        /// <summary>
        /// Triggers if App is on Sleep
        /// </summary>
        public static bool IsAppOnSleep { get; set; }

        //
        // Summary:
        //     Initializes an instance of the Gartevik.Core.Base.BaseApp class.
        public BaseApp()
        {
            try
            {
                // These are process-wide static events, so removing before adding keeps a single
                // subscription even if more than one BaseApp is created.
                TaskScheduler.UnobservedTaskException -= TaskScheduler_UnobservedTaskException;
                TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
                AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                // Assigned before InitApp runs, so an overriding InitApp can already use the
                // static database.
                ExceptionLogDatabase = new ExceptionLogDatabase();
                
                // A virtual call from the constructor: the override runs before the derived
                // class's constructor body. Without an override, the base throws, and the catch
                // below handles it.
                InitApp();
            }
            catch (Exception ex)
            {
                // Failures in setup are passed to the handler instead of escaping the constructor.
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// This method is automatically called.
        /// There you can add Navigation, load color configuration and initialize Localdatabases
        /// </summary>
        //
        // Summary:
        //     System.NotImplementedException("InitApp method not implemented in App.xaml.cs")
        public virtual void InitApp()
        {
            try
            {
                // The base always throws, so a derived App that forgets to override is reported.
                // The exception is logged and rethrown.
                throw new System.NotImplementedException("InitApp method not implemented in App.xaml.cs");
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }


        /// <summary>
        /// This method is virtual because implementations are different each project.
        /// Develop your code to handle where your app must to start/open.
        /// </summary>
        /// <returns></returns>
        //
        // Summary:
        //     System.NotImplementedException("InitNavigation method not implemented in App.xaml.cs")
        public virtual Task InitNavigation()
        {
            try
            {
                throw new System.NotImplementedException("InitNavigation method not implemented in App.xaml.cs");
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        #region Events

        /// <summary>
        /// Application OnStart Event
        /// </summary>
        /// <returns></returns>
        protected override async void OnStart()
        {
            try
            {
                base.OnStart();
                // Cleared on start as well as on resume, so the static flag matches the foreground
                // state.
                IsAppOnSleep = false;

                // On UWP, navigation is not started from here.
                if (Device.RuntimePlatform != "UWP")
                {
                    // OnStart is async void, so a failure from InitNavigation only reaches the
                    // catch below, never the caller.
                    await InitNavigation();
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Applicattion OnSleep Event
        /// </summary>
        protected override void OnSleep()
        {
            try
            {
                base.OnSleep();
                IsAppOnSleep = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Application OnResume Event
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                IsAppOnSleep = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Try-Catch from tasks that are not observed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Marking the exception observed stops it being treated as unobserved; it is only
            // logged.
            e.SetObserved();
            ExceptionHandler.LogException(e.Exception);
        }

        /// <summary>
        /// Handles exceptions that are not caught in the app domain
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // ExceptionObject is typed as object, so only its text is kept in a new Exception.
                // The empty catch keeps this handler from throwing.
                ExceptionHandler.HandleException(new Exception(e.ExceptionObject.ToString()));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Log exception into ExceptionsLogDatabase
        /// </summary>
        /// <param name="exLog"></param>
        public void LogException(ExceptionLog exLog)
        {
            // Needs the constructor to have set the static ExceptionLogDatabase first, or this
            // throws.
            ExceptionLogDatabase.Connection.Insert(exLog);
        }

        #endregion
    }
}
