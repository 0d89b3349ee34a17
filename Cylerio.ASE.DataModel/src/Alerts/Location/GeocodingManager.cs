/*
 * Resolves addresses and postal codes to coordinates through three levels of lookup: the last
 * successful answer, a dictionary of earlier answers keyed by the web-safe address, and finally a
 * request made through Geocoder. Each real request raises a counter that is reported against a
 * limit of 2500 and is followed by a 200 ms pause. Credentials given to the constructor are passed
 * on to every request URI. GeocodeResponse pairs the returned status with the coordinate, which is
 * null when none was found.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;

namespace Cylerio.ASE.DataModel.Alerts.Location
{
    public class GeocodingManager
    {
        /// <summary>
        /// Milliseconds to pause after every web request, so back-to-back lookups by one caller are
        /// spaced out.
        /// </summary>
        private const int GeocodeRequestInterval = 200;
        /// <summary>
        /// Used only as the divisor of GeocodeRequestPercentage.
        /// </summary>
        private const int GeocodeRequestLimit = 2500;

        private long geocodeRequestCount;
        private readonly IDictionary<string, GeocodeResponse> geocodeResponses;
        private string lastResponseAddress;
        /// <summary>
        /// Together with lastResponseAddress this forms a one-entry memo that is checked before the
        /// dictionary; it is updated only when a coordinate was found.
        /// </summary>
        private GeocodeResponse lastGeocodeResponse;

        // Credentials used as parameters for Google Maps API services. See also: https://developers.google.com/maps/documentation/business/webservices/auth
        private readonly string clientId;
        private readonly string signature;

        public long GeocodeRequestCount
        {
            get { return geocodeRequestCount; }
        }

        /// <summary>
        /// Integer percentage of the limit used so far, rounded down; for example 1250 requests
        /// give 1250 * 100 / 2500 = 50, and counts past the limit give more than 100.
        /// </summary>
        public long GeocodeRequestPercentage
        {
            get { return geocodeRequestCount * 100 / GeocodeRequestLimit; }
        }

        public IDictionary<string, GeocodeResponse> GeocodeResponses
        {
            get { return geocodeResponses; }
        }

        public GeocodingManager()
        {
            geocodeRequestCount = 0;
            geocodeResponses = new Dictionary<string, GeocodeResponse>();
        }

        /// <summary>
        /// Keeps the caller's dictionary itself, so the caller can preload answers and sees the
        /// answers added later.
        /// </summary>
        public GeocodingManager(IDictionary<string, GeocodeResponse> geocodeResponses)
        {
            geocodeRequestCount = 0;
            this.geocodeResponses = geocodeResponses;
        }

        public GeocodingManager(string clientId, string signature)
        {
            geocodeRequestCount = 0;
            geocodeResponses = new Dictionary<string, GeocodeResponse>();
            this.clientId = clientId;
            this.signature = signature;
        }

        public GeocodingManager(IDictionary <string, GeocodeResponse> geocodeResponses, string clientId, string signature)
        {
            geocodeRequestCount = 0;
            this.geocodeResponses = geocodeResponses;
            this.clientId = clientId;
            this.signature = signature;
        }

        /// <summary>
        /// Strips all whitespace, then requires exactly one match of four digits followed by up to
        /// two letters; otherwise the status is INVALID_REQUEST and the coordinate is null.
        /// Example: "7512 AB" becomes 7512AB and is kept whole, "7512A" has five characters and is
        /// cut to 7512, and "1234AB5678" gives two matches and is rejected. The cleaned code is
        /// written back through the ref parameter.
        /// </summary>
        public string GetCoordinateByPostalCode(ref string postalCode, out ICoordinate coordinate, bool useGeocoder = true)
        {
            postalCode = Regex.Replace(postalCode, @"[ \f\n\r\t\v]", string.Empty);
            MatchCollection zipCodeArray = Regex.Matches(postalCode, "[0-9]{4}[a-zA-Z]{0,2}");
            if (zipCodeArray.Count < 1 || zipCodeArray.Count > 1)
            {
                coordinate = null;
                return "INVALID_REQUEST";
            }
            postalCode = zipCodeArray[0].ToString();
            //  Dutch zipcodes are usually 6 digits when no space is found between the zipcode and the housenumber when specified
            // (example: 7512XX)
            if (postalCode.Length != 6)
            {
                postalCode = postalCode.Substring(0, 4);
            }
            GeocodeResponse geocoderesponse = GetCoordinateByWebSafeAddress(postalCode, useGeocoder);
            coordinate = geocoderesponse.Coordinate;
            return geocoderesponse.Status;
        }

        /// <summary>
        /// Returns a null status and a null coordinate when the address is blank after web-safe
        /// conversion.
        /// </summary>
        public string GetCoordinateByAddress(string address, out ICoordinate coordinate, bool useGeocoder = true)
        {
            address = Geocoder.ConvertToWebSafeValue(address);
            if (string.IsNullOrEmpty(address))
            {
                coordinate = null;
                return null;
            }
            GeocodeResponse geocoderesponse = GetCoordinateByWebSafeAddress(address, useGeocoder);
            coordinate = geocoderesponse.Coordinate;
            return geocoderesponse.Status;
        }

        /// <summary>
        /// Clears only the counter; cached answers stay.
        /// </summary>
        public void ResetRequestCount()
        {
            geocodeRequestCount = 0;
        }

        /// <summary>
        /// A hit in the memo or the dictionary costs no request, no counter increment and no pause.
        /// </summary>
        private GeocodeResponse GetCoordinateByWebSafeAddress(string address, bool useGeocoder = true)
        {
            if (address.Equals(lastResponseAddress))
            {
                return lastGeocodeResponse;
            }

            GeocodeResponse geocodeResponse;
            if (TryGetItem(address, out geocodeResponse))
            {
                lastResponseAddress = address;
                lastGeocodeResponse = geocodeResponse;
                return geocodeResponse;
            }
            // With the geocoder turned off, an unknown address gets ZERO_RESULTS without being
            // cached, so a later call with the geocoder on still asks the service.
            if (!useGeocoder)
            {
                return new GeocodeResponse("ZERO_RESULTS", null);
            }

            string requestUri = CreateAddressRequestUri(address);

            geocodeRequestCount++;

            double? latitude, longitude;
            string status = Geocoder.GetCoordinates(requestUri, out latitude, out longitude);
            if (latitude.HasValue && longitude.HasValue)
            {
                geocodeResponse = new GeocodeResponse(status, new Coordinate(latitude.Value, longitude.Value));

                lastResponseAddress = address;
                lastGeocodeResponse = geocodeResponse;
            }
            else
            {
                geocodeResponse = new GeocodeResponse(status, null);
            }

            // Quota and permission failures are not cached, so that address is retried later.
            // Every other status, including ZERO_RESULTS and exception messages, is cached under
            // the address and returned from then on without a request.
            if (!status.Equals("OVER_QUERY_LIMIT") && !status.Equals("REQUEST_DENIED"))
            {
                AddItem(address, geocodeResponse);
            }

            Thread.Sleep(GeocodeRequestInterval);

            return geocodeResponse;
        }

        private string CreateAddressRequestUri(string address)
        {
            // The empty components entry only marks where Geocoder.CreateRequestUri inserts the
            // country filter; results are requested in language nl and limited to country NL.
            var parameters = new Dictionary<ParameterType, string>
            {
                { ParameterType.language, "nl" }, 
                { ParameterType.components, "" }, 
            };

            var components = new Dictionary<ComponentType, string>
            {
                { ComponentType.country, "NL" },
            };
            
            string requestUri = Geocoder.CreateRequestUri(true, ResponseType.xml, LookupType.address, address, parameters, components, false, clientId, signature);
            return requestUri;
        }

        private bool TryGetItem(string address, out GeocodeResponse geocodeResponse)
        {
            geocodeResponse = null;
            if (geocodeResponses.ContainsKey(address))
            {
                geocodeResponse = geocodeResponses[address];
                return true;
            }
            return false;
        }

        private void AddItem(string address, GeocodeResponse coordinate)
        {
            // Overwrites any earlier answer stored for the same address.
            geocodeResponses[address] = coordinate;
        }
    }

    public class GeocodeResponse
    {
        public string Status { get; set; }
        public ICoordinate Coordinate { get; set; }

        /// <summary>
        /// Starts with an empty status and no coordinate.
        /// </summary>
        public GeocodeResponse()
        {
            Status = string.Empty;
            Coordinate = null;
        }

        public GeocodeResponse(string status, ICoordinate coordinate)
        {
            Status = status;
            Coordinate = coordinate;
        }
    }
}
