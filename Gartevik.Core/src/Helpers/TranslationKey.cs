/*
 * Holds resource keys as constants whose value is their own name through nameof, so renaming a
 * constant changes the key looked up, and the new name must match an AppResources entry.
 */
namespace Gartevik.Core.Helpers
{
    /// <summary>
    /// AppResources keys named in code, for Translator.Translate(TranslationKey.X).
    /// </summary>
    public static class TranslationKey
    {
        public const string MSG_BookingItemNotAllowed = nameof(MSG_BookingItemNotAllowed);
        public const string MSG_BookingItemNotInMembership = nameof(MSG_BookingItemNotInMembership);
        public const string MSG_CategoryRequirePhoneCallBooking = nameof(MSG_CategoryRequirePhoneCallBooking);
        public const string PAGE_NewEvent = nameof(PAGE_NewEvent);
        public const string PAGE_NewGroup = nameof(PAGE_NewGroup);
        public const string YesCallNow = nameof(YesCallNow);
    }
}
