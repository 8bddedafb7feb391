/*
 * Provides PaymentRequest data calls: GetRecord and Insert defer to BaseDataService_V2, and three
 * GET calls list payment requests by transaction and generate or query a QR code. Each of these
 * GET calls combines the API connection string, ApiUrlBase, an action segment and a GUID into a
 * URI. It then passes true as the second argument of the request provider's GetAsync.
 */
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Models;
using Gartevik.Core.Services;

namespace Gartevik.MobileConsumer.Services
{
    public class PaymentRequestService : BaseDataService_V2<PaymentRequest>, IPaymentRequestService
    {
        public PaymentRequestService(IRequestProvider requestProvider) : base(requestProvider, "", true)
        {
        }

        #region "Supercedes BaseDataService Implementation of IDataService.  All functions that do not interact with the UI with returns of an Object instead of a BaseEntity"

        /// <summary>
        /// Both overrides only forward to the base class and add no behaviour.
        /// </summary>
        public override Task<PaymentRequest> GetRecord(Guid guid)
        {
            return base.GetRecord(guid);
        }

        public override Task<PaymentRequest> Insert(PaymentRequest item)
        {
            return base.Insert(item);
        }
        #endregion


        /// <summary>
        /// Lists every payment request belonging to one transaction. For a transaction GUID g, the
        /// URI parts are connection string, ApiUrlBase, "TransactionGUID" and g.
        /// </summary>
        public async Task<List<PaymentRequest>> ListByTransaction(Guid transactionGUID)
        {
            try
            {
                // Appending an empty string turns a null ApiUrlBase into an empty one and leaves
                // any other value as it is.
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase + "", "TransactionGUID", $"{transactionGUID}");
                var result = await _requestProvider.GetAsync<List<PaymentRequest>>(uri, true);
                return result;

            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }


        /// <summary>
        /// Asks the server to generate a QR code for the payment request with this GUID. The
        /// response is read as a PaymentRequest.
        /// </summary>
        public async Task<PaymentRequest> GenerateQrCode(Guid guid)
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase + "", "GenerateQrCode", $"{guid}");
                var result = await _requestProvider.GetAsync<PaymentRequest>(uri, true);
                return result;

            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Reads the QR code status of the payment request with this GUID through the
        /// "GetQRCodeStatus" segment. The status comes back as a PaymentRequest.
        /// </summary>
        public async Task<PaymentRequest> GetQrCodeStatus(Guid guid)
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase + "", "GetQRCodeStatus", $"{guid}");
                var result = await _requestProvider.GetAsync<PaymentRequest>(uri, true);
                return result;

            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

    }
}
