/*
 * Builds a sign-in URL from an authorize endpoint string, which is parsed once into a Uri. Each
 * Create call URL-encodes every key and value into a query string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Gartevik.Core.Services
{
    public class AuthorizeRequest
    {
        private readonly Uri _authorizeEndpoint;
        public AuthorizeRequest(string authorizeEndpoint)
        {
            _authorizeEndpoint = new Uri(authorizeEndpoint);
        }

        public string Create(IDictionary<string, string> values)
        {
            // For example, {"client_id": "a b"} gives "client_id=a+b". An empty dictionary leaves
            // a bare trailing "?".
            var p = string.Join("&", values.Select(kvp => string.Format("{0}={1}", WebUtility.UrlEncode(kvp.Key), WebUtility.UrlEncode(kvp.Value))).ToArray());
            return string.Format("{0}?{1}", _authorizeEndpoint.AbsoluteUri, p);
        }
    }

}
