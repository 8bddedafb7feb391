namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// How a payment method is paid, compared with PaymentModeID: a collection request sent to
    /// the mobile number the consumer enters, or the payment gateway's web page.
    /// </summary>
    public enum PaymentMode
    {
        Collection = 1,
        PaymentGateway = 2
    }
}
