/*
 * Specialises the booking query view model by setting IsPro to true when it is constructed.
 */
using System;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class QueryBookingBackendViewModel : QueryBookingViewModel
    {
        public QueryBookingBackendViewModel(INavigationService navigationService) : base(navigationService)
        {
            try
            {
                // An exception here is reported through ExceptionHandler rather than failing
                // construction.
                IsPro = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
