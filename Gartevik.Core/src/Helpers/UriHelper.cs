using System.Text;

namespace Gartevik.Core.Helpers
{
    public static class UriHelper
    {
        /// <summary>
        /// Joins the parts with exactly one "/" between them, whatever slashes they bring; a part
        /// that starts with "?" or "&amp;" (a query string) is appended without one. Null and empty
        /// parts are skipped. Example: ("http://host/", "/api/Event", "GetSlots", "?dateFrom=x")
        /// gives "http://host/api/Event/GetSlots?dateFrom=x".
        /// </summary>
        public static string CombineUri(params string[] uriParts)
        {
            var uri = new StringBuilder();
            if (uriParts == null)
            {
                return string.Empty;
            }

            foreach (var part in uriParts)
            {
                if (string.IsNullOrEmpty(part))
                {
                    continue;
                }

                if (uri.Length == 0)
                {
                    uri.Append(part);
                }
                else if (part.StartsWith("?") || part.StartsWith("&"))
                {
                    TrimEndSlashes(uri);
                    uri.Append(part);
                }
                else
                {
                    TrimEndSlashes(uri);
                    uri.Append('/').Append(part.TrimStart('/'));
                }
            }

            return uri.ToString();
        }

        private static void TrimEndSlashes(StringBuilder uri)
        {
            while (uri.Length > 0 && uri[uri.Length - 1] == '/')
            {
                uri.Length--;
            }
        }
    }
}
