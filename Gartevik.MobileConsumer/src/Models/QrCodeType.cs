namespace Gartevik.Models
{
    /// <summary>
    /// Kind of record a QR code stands for, written first in the code's text. The member QR code
    /// is 1.
    /// </summary>
    public enum QrCodeType
    {
        Consumer = 1
    }
}
