/*
 * String helpers for query strings: reading one parameter from a URL and appending a dictionary of
 * parameters to an endpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace Evnovik.Integration.Utils
{
    internal static class QueryUtils
    {
        public static string ParseQueryParam(string uriString, string paramKey)
        {
            try
            {
                // The whole URI is lowercased first, so the key must be given in lowercase to
                // match and the value comes back lowercase. A string that can't be parsed gives an
                // empty string.
                return ParseQueryParam(new Uri(uriString.ToLower()), paramKey);
            }
            catch (UriFormatException)
            {
                return string.Empty;
            }
        }

        public static string ParseQueryParam(Uri uri, string paramKey)
        {
            return HttpUtility.ParseQueryString(uri.Query.ToLower()).Get(paramKey) ?? string.Empty;
        }

        public static string BuildQueryParameters(string uriString,IDictionary<string,string> queries)
        {
            if (queries.Count == 0)
                return uriString;

            // Drops one trailing slash, then appends the pairs in dictionary order without
            // escaping; for example, api/x/ with {a:1, b:2} gives api/x?a=1&b=2.
            if(uriString.EndsWith("/"))
                uriString = uriString[0..^1];

            string separator = string.Empty;

            StringBuilder builder = new StringBuilder(uriString);
            builder.Append('?');
            foreach (var query in queries)
            {
                builder.Append(separator + query.Key + "=" + query.Value);
                separator = "&";
            }
            return builder.ToString();
        }
    }
}
