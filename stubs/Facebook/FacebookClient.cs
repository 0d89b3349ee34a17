// Stand-in for the Facebook package (not served here): the members that FacebookManager calls.
// Get and Post are Graph API calls with the access token; the base URL is FACEBOOK_GRAPH_URL
// (environment or appSettings), by default the real Graph host. An error reply throws
// FacebookApiException with the Graph error message.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook
{
    /// <summary>
    /// A JSON object of a reply: each value is its JSON token, whose ToString gives the text.
    /// </summary>
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class FacebookApiException : Exception
    {
        public FacebookApiException(string message) : base(message)
        {
        }
    }

    public class FacebookClient
    {
        private static readonly HttpClient HttpClient = new HttpClient();

        public FacebookClient()
        {
        }

        public FacebookClient(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; set; }

        public object Get(string path, IDictionary<string, object> parameters)
        {
            var query = string.Join("&", WithToken(parameters).Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value)));
            return Send(new HttpRequestMessage(HttpMethod.Get, Url(path) + "?" + query));
        }

        /// <summary>
        /// Posts the parameters (a dictionary of fields) as a form.
        /// </summary>
        public object Post(string path, object parameters)
        {
            var fields = JObject.FromObject(parameters ?? new Dictionary<string, object>()).Properties()
                .ToDictionary(property => property.Name, property => (object)(property.Value.Type == JTokenType.String ? (string)property.Value : property.Value.ToString(Formatting.None)));
            return Send(new HttpRequestMessage(HttpMethod.Post, Url(path)) { Content = new FormUrlEncodedContent(WithToken(fields)) });
        }

        private IEnumerable<KeyValuePair<string, string>> WithToken(IDictionary<string, object> parameters)
        {
            var fields = (parameters ?? new Dictionary<string, object>()).Select(pair => new KeyValuePair<string, string>(pair.Key, Convert.ToString(pair.Value))).ToList();
            if (!string.IsNullOrEmpty(AccessToken) && fields.All(field => field.Key != "access_token"))
            {
                fields.Add(new KeyValuePair<string, string>("access_token", AccessToken));
            }

            return fields;
        }

        private static string Url(string path)
        {
            var baseUrl = Environment.GetEnvironmentVariable("FACEBOOK_GRAPH_URL") ?? ConfigurationManager.AppSettings["FACEBOOK_GRAPH_URL"] ?? "https://graph.facebook.com";
            return baseUrl.TrimEnd('/') + "/" + path.TrimStart('/');
        }

        private static JsonObject Send(HttpRequestMessage request)
        {
            using (request)
            using (var response = HttpClient.SendAsync(request).Result)
            {
                var json = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                if (!response.IsSuccessStatusCode || json["error"] != null)
                {
                    throw new FacebookApiException((string)json["error"]?["message"] ?? response.ReasonPhrase);
                }

                var result = new JsonObject();
                foreach (var property in json.Properties())
                {
                    result[property.Name] = property.Value;
                }

                return result;
            }
        }
    }
}
