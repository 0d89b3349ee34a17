// Stand-in for the FirebaseAdmin package (not served here): the members that FirebaseManager
// calls. It sends each token of a multicast message with the FCM HTTP v1 "messages:send" call,
// authorised by the service account's OAuth token. The base URL is FCM_BASE_URL (environment or
// appSettings), by default the real FCM host.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FirebaseAdmin
{
    public sealed class AppOptions
    {
        public GoogleCredential Credential { get; set; }
    }

    public sealed class FirebaseApp
    {
        private static readonly object SyncObject = new object();

        private FirebaseApp(AppOptions options)
        {
            Options = options;
        }

        public static FirebaseApp DefaultInstance { get; private set; }

        public AppOptions Options { get; }

        /// <summary>
        /// Makes the default app; there is only one at a time, as with the real package.
        /// </summary>
        public static FirebaseApp Create(AppOptions options)
        {
            lock (SyncObject)
            {
                if (DefaultInstance != null)
                {
                    throw new ArgumentException("The default FirebaseApp already exists.");
                }

                DefaultInstance = new FirebaseApp(options);
                return DefaultInstance;
            }
        }

        public void Delete()
        {
            lock (SyncObject)
            {
                if (DefaultInstance == this)
                {
                    DefaultInstance = null;
                }
            }
        }
    }
}

namespace FirebaseAdmin.Messaging
{
    public enum MessagingErrorCode
    {
        Internal,
        InvalidArgument,
        QuotaExceeded,
        SenderIdMismatch,
        ThirdPartyAuthError,
        Unavailable,
        Unregistered
    }

    public sealed class MulticastMessage
    {
        [JsonProperty("tokens")]
        public IReadOnlyList<string> Tokens { get; set; }

        [JsonProperty("data")]
        public IReadOnlyDictionary<string, string> Data { get; set; }
    }

    public sealed class FirebaseMessagingException : Exception
    {
        public FirebaseMessagingException(MessagingErrorCode? messagingErrorCode, string message) : base(message)
        {
            MessagingErrorCode = messagingErrorCode;
        }

        public MessagingErrorCode? MessagingErrorCode { get; }
    }

    public sealed class SendResponse
    {
        internal SendResponse(string messageId, FirebaseMessagingException exception)
        {
            MessageId = messageId;
            Exception = exception;
        }

        public string MessageId { get; }

        public FirebaseMessagingException Exception { get; }

        public bool IsSuccess => Exception == null;
    }

    public sealed class BatchResponse
    {
        internal BatchResponse(IReadOnlyList<SendResponse> responses)
        {
            Responses = responses;
        }

        public IReadOnlyList<SendResponse> Responses { get; }

        public int SuccessCount => Responses.Count(response => response.IsSuccess);

        public int FailureCount => Responses.Count - SuccessCount;
    }

    public sealed class FirebaseMessaging
    {
        private const string Scope = "https://www.googleapis.com/auth/firebase.messaging";
        private static readonly HttpClient HttpClient = new HttpClient();
        private readonly FirebaseApp _app;

        private FirebaseMessaging(FirebaseApp app)
        {
            _app = app;
        }

        /// <summary>
        /// A new FirebaseMessaging is made on each read here, while the package keeps one instance
        /// per app; both give null when there is no default app.
        /// </summary>
        public static FirebaseMessaging DefaultInstance =>
            FirebaseApp.DefaultInstance == null ? null : new FirebaseMessaging(FirebaseApp.DefaultInstance);

        /// <summary>
        /// One send per token; the responses are in the order of the tokens.
        /// </summary>
        public async Task<BatchResponse> SendMulticastAsync(MulticastMessage message)
        {
            var credential = _app.Options.Credential.CreateScoped(Scope);
            var accessToken = await ((ITokenAccess)credential).GetAccessTokenForRequestAsync();
            // The project ID comes only from a ServiceAccountCredential, so any other credential
            // fails at this cast. The package can also take AppOptions.ProjectId, which this
            // stub's AppOptions lacks.
            var projectId = ((ServiceAccountCredential)credential.UnderlyingCredential).ProjectId;
            var baseUrl = Environment.GetEnvironmentVariable("FCM_BASE_URL") ?? ConfigurationManager.AppSettings["FCM_BASE_URL"] ?? "https://fcm.googleapis.com";
            var url = baseUrl.TrimEnd('/') + "/v1/projects/" + projectId + "/messages:send";

            var responses = new List<SendResponse>();
            // A null Tokens list gives an empty BatchResponse here, whereas the package rejects it
            // with an ArgumentException. This stub also sends one request per token and sets no
            // 500-token limit.
            foreach (var token in message.Tokens ?? new List<string>())
            {
                var body = new JObject { ["message"] = new JObject { ["token"] = token, ["data"] = JObject.FromObject(message.Data ?? new Dictionary<string, string>()) } };
                using (var request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken);
                    request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
                    using (var response = await HttpClient.SendAsync(request))
                    {
                        var text = await response.Content.ReadAsStringAsync();
                        responses.Add(response.IsSuccessStatusCode
                            ? new SendResponse((string)JObject.Parse(text)["name"], null)
                            : new SendResponse(null, ToException(text, response.ReasonPhrase)));
                    }
                }
            }

            return new BatchResponse(responses);
        }

        /// <summary>
        /// The FCM error code of the reply (its FcmError detail, else its status) as the package's
        /// MessagingErrorCode.
        /// </summary>
        private static FirebaseMessagingException ToException(string text, string reasonPhrase)
        {
            string code = null;
            string message = reasonPhrase;
            try
            {
                var error = JObject.Parse(text)["error"];
                message = (string)error?["message"] ?? message;
                code = (string)error?["details"]?.FirstOrDefault(detail => detail["errorCode"] != null)?["errorCode"] ?? (string)error?["status"];
            }
            catch (JsonException)
            {
            }

            var codes = new Dictionary<string, MessagingErrorCode>
            {
                { "UNREGISTERED", MessagingErrorCode.Unregistered },
                { "SENDER_ID_MISMATCH", MessagingErrorCode.SenderIdMismatch },
                { "INVALID_ARGUMENT", MessagingErrorCode.InvalidArgument },
                { "QUOTA_EXCEEDED", MessagingErrorCode.QuotaExceeded },
                { "UNAVAILABLE", MessagingErrorCode.Unavailable },
                { "THIRD_PARTY_AUTH_ERROR", MessagingErrorCode.ThirdPartyAuthError },
                { "INTERNAL", MessagingErrorCode.Internal }
            };
            return new FirebaseMessagingException(code != null && codes.TryGetValue(code, out var errorCode) ? errorCode : (MessagingErrorCode?)null, message);
        }
    }
}
