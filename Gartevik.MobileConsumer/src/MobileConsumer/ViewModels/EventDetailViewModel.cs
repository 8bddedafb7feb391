/*
 * Shows a single event handed over during navigation. InitializeAsync runs base initialization
 * first and then publishes the navigation data through Event, which raises change notification for
 * the bindings. Data of any other type leaves Event unchanged, and exceptions are handled rather
 * than thrown.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;
using Gartevik.Models;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class EventDetailViewModel : ViewModelBase
    {
        #region Fields
        private Event _event;
        public Event Event
        {
            get { return _event; }
            set
            {
                _event = value;
                OnPropertyChanged("Event");
            }
        }
        #endregion

        #region Constructor
        public EventDetailViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }
        #endregion

        #region Overrides
        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                await base.InitializeAsync(navigationData);

                // The as-cast yields null both for null data and for data of another type.
                var navData = navigationData as Event;
                if (navData != null)
                {
                    this.Event = navData;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        #endregion
    }
}
