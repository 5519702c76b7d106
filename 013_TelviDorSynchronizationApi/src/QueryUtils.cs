/*
 * Reads one query-string value out of a URI, and appends a dictionary of pairs to a URI string as
 * its query string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace TelviDor.Synchronization.Api
{
    static class QueryUtils
    {
        public static string ParseQueryParam(string uriString, string paramKey)
        {
            try
            {
                // The whole string is lowercased before parsing, so any value returned is
                // lowercase. A string that is not an absolute URI throws UriFormatException and
                // yields an empty string.
                return ParseQueryParam(new Uri(uriString.ToLower()), paramKey);
            }
            catch (UriFormatException)
            {
                return string.Empty;
            }
        }
        public static string ParseQueryParam(Uri uri, string paramKey)
        {
            // A missing key gives an empty string, never null.
            return HttpUtility.ParseQueryString(uri.Query.ToLower()).Get(paramKey) ?? string.Empty;
        }


        public static string BuildQueryParameters(string uriString, IDictionary<string, string> queries)
        {
            if (queries.Count == 0)
            {
                return uriString;
            }

            if (uriString.EndsWith("/"))
            {
                uriString = uriString.Substring(0, uriString.Length - 1);
            }

            string delimiter = string.Empty;

            StringBuilder builder = new StringBuilder(uriString);
            builder.Append('?');

            foreach (KeyValuePair<string, string> kvp in queries)
            {
                builder.Append(delimiter + kvp.Key + "=" + kvp.Value);
                delimiter = "&";
            }
            return builder.ToString();
        }
    }
}
