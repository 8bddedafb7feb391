/*
 * Provides extension helpers for strings, dates, enums and BaseModel lists. These cover null-safe
 * strings, quoted date text for HTTP parameters, GUID-keyed replacement and removal, cyclic enum
 * stepping, initials, email checks and quote escaping for search text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Models.Base;

namespace Gartevik.Core.Extensions
{
    public static class ObjectExtensions
    {
        public static string EmptyIfNull(this string str)
        {
            if (str == null)
            {
                return string.Empty;
            }
            return str;
        }

        public static string ToHttpParameterDate(this DateTime date)
        {
            return "'" + (date.ToString("yyyy-MM-dd") ?? "") + "'";
        }

        /// <summary>
        /// Formats the value as given, without converting to UTC, and appends a literal Z; the
        /// DateTimeOffset overload below converts to UTC first.
        /// </summary>
        public static string ToHttpParameterDateTime(this DateTime date)
        {
            return "'" + (date.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") ?? "") + "'";
        }

        public static string ToHttpParameterDateTime(this DateTimeOffset date, bool includeQuotes = true)
        {
            // When includeQuotes is false, the same UTC text is returned without the surrounding
            // single quotes.
            if (includeQuotes)
            {
                return "'" + (date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ") ?? "") + "'";
            }

            return date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ") ?? "";
        }

        public static bool AddOrReplace<T>(this IList<T> collection, T newObject) where T : BaseModel
        {
            try
            {
                // Matches on GUID and replaces only the first match in place, keeping its index.
                // Returns true on replace and false when the item is appended at the end. A null
                // newObject throws inside the lookup, and the error is logged and rethrown.
                var oldObject = (collection.Where(x => x.GUID == newObject.GUID)).FirstOrDefault();
                if (oldObject == null)
                {
                    collection.Add(newObject);
                    return false;
                }
                else
                {
                    int index = collection.IndexOf(oldObject);
                    collection.RemoveAt(index);
                    collection.Insert(index, newObject);
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public static void Remove<T>(this IList<T> collection, Guid key) where T : BaseModel
        {
            // Removes only the first item with that GUID.
            var itemToRemove = (collection.Where(x => x.GUID == key)).FirstOrDefault();
            collection.Remove(itemToRemove);
        }

        /// <summary>
        /// Runs the action on every item, for collections that lack List's own ForEach (such as
        /// ObservableCollection).
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> collection, Action<T> action)
        {
            foreach (var item in collection)
            {
                action(item);
            }
        }

        public static T Next<T>(this T src) where T : struct
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException(String.Format("Argument {0} is not an Enum", typeof(T).FullName));
            }

            var values = (T[])Enum.GetValues(src.GetType());
            var index = Array.IndexOf<T>(values, src) + 1;
            // Enum.GetValues lists values in ascending underlying order, and stepping wraps
            // around. For A, B, C, Next(C) finds index 2, adds 1 to get 3, which equals the
            // length, so A is returned. An undefined value gives -1 + 1 = 0, which is the first
            // value.
            return (values.Length == index) ? values[0] : values[index];
        }

        public static T Previous<T>(this T src) where T : struct
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException(String.Format("Argument {0} is not an Enum", typeof(T).FullName));
            }

            var values = (T[])Enum.GetValues(src.GetType());
            var index = Array.IndexOf<T>(values, src) - 1;
            // Wraps backwards: Previous(A) gives index -1, so the last value, C, is returned.
            return (index < 0) ? values[values.Length - 1] : values[index];
        }

        public static string GetInitials(this string text, int? maxCharacters = null)
        {
            try
            {
                // Commas and spaces separate words and empty pieces are dropped, so "red, green
                // blue" with maxCharacters 2 yields "RG". Null text throws and falls to the catch,
                // which returns "X"; empty text yields an empty string.
                var initials = text.Split(new[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries);
                var initialStr = "";
                int iterationCount = initials.Count();

                if (maxCharacters != null && maxCharacters.Value < iterationCount)
                {
                    iterationCount = maxCharacters.Value;
                }

                for (int i = 0; i < iterationCount; i++)
                {
                    initialStr += initials[i].Substring(0, 1).ToUpper();
                }

                return initialStr;
            }
            catch
            {
                return "X";
            }
        }

        public static bool IsValidEmail(this string email)
        {
            var isValid = true;
            try
            {
                // The MailAddress constructor throws on null, empty or malformed input, which maps
                // to false.
                var addr = new System.Net.Mail.MailAddress(email);
            }
            catch
            {
                isValid = false;
            }

            return isValid;
        }

        public static string SanitizeSearchText(this string str)
        {
            // Null becomes empty and each single quote is doubled, so it's becomes it''s.
            return str.EmptyIfNull().Replace("'", "''");
        }
    }
}
