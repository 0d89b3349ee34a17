/*
 * Builds request URIs for the geocoding web service, optionally signs them with HMAC-SHA1, sends
 * them and pulls coordinates out of the XML reply. CreateRequestUri makes every lookup value,
 * parameter value and component value URL-safe through ConvertToWebSafeValue, which encodes
 * characters through CharacterTester, and adds a component filter built by CreateComponentList.
 * Signing has to come last, because it covers the whole path and query. GetCoordinates then takes
 * that URI and reads the country filter back out of it to drop results from other countries. The
 * class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Cylerio.ASE.CommonLibrary;

namespace Cylerio.ASE.DataModel.Alerts.Location
{
    /// <summary>
    /// This class is used to request the Google Geocode service.
    /// </summary>
    public static class Geocoder
    {
        /// <summary>
        /// Returns null when the lookup value is blank after conversion. For an address lookup of
        /// "Main St" with a language parameter "nl", a components parameter and a country component
        /// "NL", the result ends in
        /// geocode/xml?address=main%20st&amp;language=nl&amp;components=country:nl&amp;sensor=false.
        /// A given client id adds &amp;client=... after that, and a given key then adds
        /// &amp;signature=....
        /// </summary>
        public static string CreateRequestUri(bool secure, ResponseType output, LookupType lookup, string lookupValue, ICollection<KeyValuePair<ParameterType, string>> parameters = null, ICollection<KeyValuePair<ComponentType, string>> components = null, bool sensor = false, string clientId = null, string signature = null)
        {
            string requestUri = null;
            // Only records whether any component entries were supplied; entries with a blank value
            // are dropped later, in CreateComponentList.
            bool hasComponentListFilter = components != null && components.Count > 0;

            // For a components lookup the filter itself becomes the lookup value, without its own
            // &components= prefix.
            lookupValue = lookup == LookupType.components ? CreateComponentList(components).Replace("&components=", string.Empty) : ConvertToWebSafeValue(lookupValue);
            if (!IsNullOrWhiteSpace(lookupValue))
            {
                var sbParameterQuery = string.Empty;
                if (parameters != null && parameters.Count > 0)
                {
                    var sb = new StringBuilder();
                    foreach (var parameter in parameters)
                    {
                        // A components entry in parameters marks where the component filter goes,
                        // and its own value is ignored; the filter is inserted here only when it
                        // is not already the lookup value.
                        if (parameter.Key == ParameterType.components && lookup != LookupType.components && hasComponentListFilter)
                        {
                            sb.Append(CreateComponentList(components)); // Components list
                        }
                        else if (!IsNullOrWhiteSpace(parameter.Value))
                        {
                            // Other parameters with a blank value are left out entirely.
                            sb.Append("&");
                            sb.Append(parameter.Key);
                            sb.Append("=");
                            sb.Append(ConvertToWebSafeValue(parameter.Value));
                        }
                    }
                    sbParameterQuery = sb.ToString();
                }
                else if (lookup != LookupType.components && hasComponentListFilter)
                {
                    // Without parameters, the filter is appended directly after the lookup value.
                    sbParameterQuery = CreateComponentList(components); // Components list only
                }

                string webCliendId = !IsNullOrWhiteSpace(clientId) ? "&client=" + ConvertToWebSafeValue(clientId) : string.Empty;

                // The enum values are formatted by name, so the ResponseType and LookupType member
                // names become the path segment and the query key.
                requestUri = string.Format("http{0}://maps.googleapis.com/maps/api/geocode/{1}?{2}={3}{4}&sensor={5}{6}",
                                                  secure ? "s" : string.Empty,
                                                  output,
                                                  lookup,
                                                  lookupValue,
                                                  sbParameterQuery,
                                                  sensor ? "true" : "false",
                                                  webCliendId ?? string.Empty);

                // Add HMAC-SHA1 signing to the request
                if (!IsNullOrWhiteSpace(signature))
                {
                    requestUri = SignRequestUri(requestUri, signature);
                }
            }

            return requestUri;
        }

        /// <summary>
        /// Returns a status text: the service's own status when it is not OK, ZERO_RESULTS when no
        /// latitude and longitude pair was found, an exception message on failure, or OK. Latitude
        /// and longitude are both needed before OK is returned.
        /// </summary>
        public static string GetCoordinates(string requestUri, out double? latitude, out double? longitude)
        {
            latitude = null;
            longitude = null;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(requestUri);
                request.Method = "GET";
                // The timeout is in milliseconds, so the request waits at most ten seconds.
                request.Timeout = 10000;

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if (response == null)
                    {
                        return "Web request failed";
                    }

                    var xmlDocument = new XmlDocument();
                    xmlDocument.Load(response.GetResponseStream());

                    var statusNode = xmlDocument.SelectSingleNode("/GeocodeResponse/status");
                    // A reply without a status node is still searched for results.
                    if (statusNode != null)
                    {
                        string status = statusNode.InnerText;
                        if (!status.Equals("OK"))
                        {
                            return status;
                        }
                    }

                    string filterCountryCode = string.Empty;
                    // When country is set in the components, then let's filter by country ;-)
                    if (requestUri.Contains("components") && requestUri.Contains("country:"))
                    {
                        // Takes the value after "country:" when it is two characters, e.g. "country:nl" gives "NL".
                        // Component values are lower-cased by ConvertToWebSafeValue, so they are
                        // upper-cased here to compare with short_name.
                        string countryValue = Regex.Match(requestUri, "country:([^|&%]*)").Groups[1].Value;
                        filterCountryCode = countryValue.Length == 2 ? countryValue.ToUpper() : string.Empty;
                    }

                    XPathNavigator navigator = xmlDocument.CreateNavigator();
                    if (navigator != null)
                    {
                        var results = navigator.Select("/GeocodeResponse/result");
                        // Every result and every location inside it is visited, so when several
                        // match, the values from the last one are kept.
                        while (results.MoveNext())
                        {
                            // Filter by country, when set ;-)
                            if (!string.IsNullOrEmpty(filterCountryCode))
                            {
                                XPathNavigator navigatorCountry = results.Current.SelectSingleNode("address_component[type='country']/short_name");
                                // A result without a country component is kept, because only a
                                // differing short name causes a skip.
                                if (navigatorCountry != null && !navigatorCountry.Value.Equals(filterCountryCode))
                                {
                                    continue;
                                }
                            }

                            XPathNodeIterator geometryNodes = results.Current.Select("geometry/location");
                            while (geometryNodes.MoveNext())
                            {
                                XPathNavigator latitudeNavigator = geometryNodes.Current.SelectSingleNode("lat");
                                if (latitudeNavigator != null)
                                {
                                    latitude = Convertor.GetNullableDouble(latitudeNavigator.Value);
                                }

                                XPathNavigator longitudeNavigator = geometryNodes.Current.SelectSingleNode("lng");
                                if (longitudeNavigator != null)
                                {
                                    longitude = Convertor.GetNullableDouble(longitudeNavigator.Value);
                                }
                            }
                        }
                    }
                    // This also covers a reply whose results were all filtered out by country.
                    if (!latitude.HasValue || !longitude.HasValue)
                    {
                        return "ZERO_RESULTS";
                    }
                }
                return "OK";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Collapses runs of whitespace to single blanks and trims them, encodes every character
        /// other than ASCII letters, digits, underscore and dash through CharacterTester, strips
        /// leading and trailing dashes, merges repeated dashes and lowercases the whole string.
        /// Example: " Main  St. 5 " becomes main%20st%2e%205. Null or blank input gives an empty
        /// string.
        /// </summary>
        public static string ConvertToWebSafeValue(string value)
        {
            if (IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            // Convert multi whitespaces to a single blank
            value = Regex.Replace(value, @"[ \t\r\n\v\f]+", " ").TrimStart(' ').TrimEnd(' ');
            value = Regex.Replace(value, "[^A-Za-z0-9_-]", CharacterTester);

            // Remove -- and strip - at begging and ending of the string
            return Regex.Replace(value.TrimStart('-').TrimEnd('-'), "[-]+", "-").ToLower();
        }

        /// <summary>
        /// Treats null, empty and all-whitespace strings as blank.
        /// </summary>
        private static bool IsNullOrWhiteSpace(string value)
        {
            return string.IsNullOrEmpty(value) || string.IsNullOrEmpty(value.Trim());
        }

        /// <summary>
        /// Builds &amp;components= followed by key:value pairs joined by |, leaving out entries
        /// with a blank value; a null or empty collection gives an empty string.
        /// </summary>
        private static string CreateComponentList(ICollection<KeyValuePair<ComponentType, string>> components)
        {
            if (components == null || components.Count <= 0)
            {
                return string.Empty;
            }
            var sb = new StringBuilder("&components=");
            var componentsWithValue = components.Where(component => !IsNullOrWhiteSpace(component.Value));
            int count = 0;
            foreach (var component in componentsWithValue)
            {
                count++;
                sb.Append(component.Key);
                sb.Append(":");
                sb.Append(ConvertToWebSafeValue(component.Value));
                if (count < components.Count)
                {
                    sb.Append("|");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Called for each character that the pattern rejects. Letters and digits outside ASCII are
        /// kept and lowercased. The listed reserved characters become % plus their character code
        /// in hexadecimal, so a blank becomes %20 and a period %2E. Anything else becomes a dash.
        /// </summary>
        private static string CharacterTester(Match m)
        {
            string x = m.ToString();
            if (string.IsNullOrEmpty(x))
            {
                return string.Empty;
            }
            if (char.IsLetterOrDigit(x[0]))
            {
                return x.ToLower();
            }
            if (x[0].Equals(' ') || x[0].Equals('$') || x[0].Equals('&') || x[0].Equals('+') || x[0].Equals(',') ||
                x[0].Equals('/') || x[0].Equals(':') || x[0].Equals(';') || x[0].Equals('=') || x[0].Equals('?') ||
                x[0].Equals('@') || x[0].Equals('"') || x[0].Equals('<') || x[0].Equals('>') || x[0].Equals('#') ||
                x[0].Equals('%') || x[0].Equals('{') || x[0].Equals('}') || x[0].Equals('|') || x[0].Equals('\\') ||
                x[0].Equals('^') || x[0].Equals('~') || x[0].Equals('[') || x[0].Equals(']') || x[0].Equals('`') || x[0].Equals('.'))
            {
                return "%" + Convert.ToInt32(x[0]).ToString("X");
            }
            return "-";
        }

        /// <summary>
        /// Signs the path and query with the decoded key and appends the URL-safe Base64 signature
        /// as the final parameter. The scheme, host, path and query of the returned URI are the
        /// signed ones, so nothing may be added after this step. A key that is not valid Base64
        /// after the replacements throws a FormatException, which CreateRequestUri does not catch.
        /// </summary>
        private static string SignRequestUri(string requestUri, string keyString)
        {
            var encoding = new ASCIIEncoding();

            // Converting key to bytes will throw an exception, need to replace '-' and '_' characters first.
            byte[] key = Convert.FromBase64String(keyString.Replace("-", "+")
                                                           .Replace("_", "/"));

            // First turn the url into a URL object so it's easy to strip out
            // the scheme and domain name. This will leave just the path and
            // query string which are what you use for the url to sign. So,
            // if you're asking for  http://maps.google.com/maps/geo?q=Main%2BStreet%2C%2BSeattle%2C%2BWA
            // this should end up with  "/maps/geo?q=Main%2BStreet%2C%2BSeattle%2C%2BWA"
            var uri = new Uri(requestUri);

            byte[] pathAndQueryBytes = encoding.GetBytes(uri.LocalPath + uri.Query); // get bytes

            // compute the hash
            var coder = new HMACSHA1(key);
            byte[] requestHash = coder.ComputeHash(pathAndQueryBytes); // compute signature hash

            // convert the bytes to string and make url-safe by replacing +'s and /'s
            string signature = Convert.ToBase64String(requestHash).Replace("+", "-")
                                                                   .Replace("/", "_");

            // now generate signed url and append signature
            return uri.Scheme + "://" + uri.Host + uri.LocalPath + uri.Query +
                   "&signature=" + signature;
        }
    }
}
