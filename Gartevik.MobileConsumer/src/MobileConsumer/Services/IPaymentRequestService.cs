using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Payment requests of a booking and their payment status.
    /// </summary>
    public interface IPaymentRequestService
    {
        Task<PaymentRequest> GetRecord(Guid guid);
        Task<PaymentRequest> Insert(PaymentRequest item);
        Task<List<PaymentRequest>> ListByTransaction(Guid transactionGUID);
        Task<PaymentRequest> GenerateQrCode(Guid guid);
        Task<PaymentRequest> GetQrCodeStatus(Guid guid);
    }
}
