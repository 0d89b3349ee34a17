// Stand-in for the LinqToTwitter package (not served here): the members that TwitterManager calls.
// Retweet is POST statuses/retweet/{id}.json signed with OAuth 1.0a (HMAC-SHA1); the base URL is
// TWITTER_API_URL (environment or appSettings), by default the real API. A failed call throws
// TwitterQueryException with the WebException inside, as TwitterManager reads it.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace LinqToTwitter
{
    public interface IAuthorizer
    {
        InMemoryCredentials Credentials { get; set; }
    }

    /// <summary>
    /// OAuthToken is the access token, AccessToken its secret.
    /// </summary>
    public class InMemoryCredentials
    {
        public string ConsumerKey { get; set; }

        public string ConsumerSecret { get; set; }

        public string OAuthToken { get; set; }

        public string AccessToken { get; set; }
    }

    public class SingleUserAuthorizer : IAuthorizer
    {
        public InMemoryCredentials Credentials { get; set; }
    }

    public class Status
    {
        public string StatusID { get; set; }

        public string Text { get; set; }

        public override string ToString()
        {
            return "Status " + StatusID + ": " + Text;
        }
    }

    public class TwitterQueryException : Exception
    {
        public TwitterQueryException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class TwitterContext : IDisposable
    {
        private readonly IAuthorizer _authorizer;

        public TwitterContext(IAuthorizer authorizer)
        {
            _authorizer = authorizer;
        }

        public Status Retweet(string statusId)
        {
            var baseUrl = Environment.GetEnvironmentVariable("TWITTER_API_URL") ?? ConfigurationManager.AppSettings["TWITTER_API_URL"] ?? "https://api.twitter.com/1.1";
            var url = baseUrl.TrimEnd('/') + "/statuses/retweet/" + Uri.EscapeDataString(statusId) + ".json";
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentLength = 0;
            request.Headers[HttpRequestHeader.Authorization] = CreateAuthorizationHeader("POST", url, _authorizer.Credentials);
            try
            {
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var json = JObject.Parse(reader.ReadToEnd());
                    // Only StatusID and Text are filled from the reply. The package's Status
                    // carries many more fields of the tweet, which stay unset here.
                    return new Status { StatusID = (string)json["id_str"], Text = (string)json["text"] };
                }
            }
            catch (WebException exception)
            {
                var message = exception.Message;
                if (exception.Response != null)
                {
                    using (var reader = new StreamReader(exception.Response.GetResponseStream()))
                    {
                        message = reader.ReadToEnd();
                    }
                }

                throw new TwitterQueryException(message, exception);
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The OAuth 1.0a header: the oauth_ parameters and their HMAC-SHA1 signature over the
        /// method, the URL and the sorted parameters.
        /// </summary>
        private static string CreateAuthorizationHeader(string method, string url, InMemoryCredentials credentials)
        {
            var parameters = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "oauth_consumer_key", credentials.ConsumerKey },
                { "oauth_nonce", Guid.NewGuid().ToString("N") },
                { "oauth_signature_method", "HMAC-SHA1" },
                { "oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString() },
                { "oauth_token", credentials.OAuthToken },
                { "oauth_version", "1.0" }
            };
            var parameterString = string.Join("&", parameters.Select(pair => Encode(pair.Key) + "=" + Encode(pair.Value)));
            var baseString = method + "&" + Encode(url) + "&" + Encode(parameterString);
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(credentials.ConsumerSecret) + "&" + Encode(credentials.AccessToken))))
            {
                parameters["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
            }

            return "OAuth " + string.Join(", ", parameters.Select(pair => Encode(pair.Key) + "=\"" + Encode(pair.Value) + "\""));
        }

        private static string Encode(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
