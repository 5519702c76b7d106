/*
 * Pulls latitude and longitude out of a map link. It reads the query string and tries the ll, pt
 * and rtext parameters in that order, returning at the first one that parses. Both out values are
 * 0 whenever the method returns false.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;

namespace TelviDor.WPF.Helpers
{
    public static class YandexMapUrlParser
    {
        // ll=lng,lat -> parse
        public static bool TryExtractCoords(string url, out double lat, out double lon)
        {
            lat = lon = 0;
            if (string.IsNullOrWhiteSpace(url)) return false;

            // use System.Uri to parse query
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
                return false;

            // Uri.Query: includes leading '?'
            var query = uri.Query;
            // A link with no query leaves an empty string here, which gives an empty dictionary
            // and a false result.
            if (query.StartsWith("?")) query = query.Substring(1);

            // parse manually into dictionary (avoid System.Web dependency)
            var pairs = query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                             .Select(pair =>
                             {
                                 // Splitting with a limit of 2 keeps any further '=' inside the
                                 // value; a pair with no '=' gets an empty value.
                                 var kv = pair.Split(new[] { '=' }, 2);
                                 // Keys are decoded and lowercased, and the grouping below keeps
                                 // the first value of a repeated key, so ll=1,2&LL=3,4 uses 1,2.
                                 var key = WebUtility.UrlDecode(kv[0] ?? "").ToLowerInvariant();
                                 var value = WebUtility.UrlDecode(kv.Length > 1 ? kv[1] : "");
                                 return new { key, value };
                             })
                             .GroupBy(t => t.key, StringComparer.OrdinalIgnoreCase)
                             .ToDictionary(g => g.Key, g => g.First().value, StringComparer.OrdinalIgnoreCase);

            // 1) ll=
            if (pairs.TryGetValue("ll", out string llVal))
            {
                // ll lists longitude first, so ll=37.62,55.75 gives lon 37.62 and lat 55.75.
                if (TryParseLonLat(llVal, out lat, out lon))
                    return true;
            }

            // 2) pt= (например pt=37.64,55.75,pm2rdm144 or pt=37.64,55.75~...)
            if (pairs.TryGetValue("pt", out string ptVal))
            {
                // Only the text before the first '~' is used, and only its first two comma parts,
                // so pt=37.64,55.75,pm2rdm gives lon 37.64 and lat 55.75.
                var first = ptVal.Split(new[] { '~' })[0];
                if (TryParseLonLat(first.Split(',').Length >= 2 ? string.Join(",", first.Split(',').Take(2)) : first, out lat, out lon))
                    return true;
            }

            // 3) rtext= (route start lat,lon or name)
            if (pairs.TryGetValue("rtext", out string rtext))
            {
                var first = rtext.Split(new[] { '~' })[0];
                // The out arguments are passed swapped, so rtext is read latitude first:
                // rtext=55.75,37.64~x gives lat 55.75 and lon 37.64.
                if (TryParseLonLat(first, out lon, out lat))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Parses the first two comma parts with the invariant culture, so the decimal separator is
        /// always a dot. The first part becomes lon and the second lat, and both stay 0 unless both
        /// parse.
        /// </summary>
        private static bool TryParseLonLat(string s, out double lat, out double lon)
        {
            lat = lon = 0;
            if (string.IsNullOrWhiteSpace(s)) return false;
            var parts = s.Split(',');
            if (parts.Length < 2) return false;
            if (double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lng) &&
                double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double la))
            {
                lat = la; lon = lng;
                return true;
            }
            return false;
        }
    }
}
