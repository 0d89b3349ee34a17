/*
 * Posts a job's message to the Facebook page feed of each social media account in a batch, marking
 * each account as successful or as an error on the job. Failures are caught per account, so one
 * bad page token does not stop the rest of the batch. A failure before the loop, such as an
 * unparsable message, is charged to the whole batch. RefreshPageAccessToken chains
 * RefreshAccessToken and GetPageAccessToken: it exchanges a user token through the Graph API and
 * then reads a page token with the exchanged token.
 */
using System;
using System.Collections.Generic;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.CommonLibrary.Logging;
using Facebook;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cylerio.ASE.ServerCode.Social_Media
{
    public class FacebookManager : SocialMediaBaseManager
    {
        public override void DoJob(Job<SocialMediaAccount> job)
        {
            // Handles at most 500 accounts per call; an empty batch returns without touching the
            // job.
            var jobsToDo = job.GetItemsToDo(500);
            if (jobsToDo.Count < 1)
                return;
            

            try
            {
                // The message is parsed once per batch into Graph API post parameters; if parsing
                // fails, or the job is not a SocialMediaJob, the outer catch records the whole
                // batch.
                var postMessage = JsonConvert.DeserializeObject<Dictionary<string, object>>((job as SocialMediaJob).Message);
                for (var index = 0; index < jobsToDo.Count; index++)
                {
                    var socialMediaAccount = jobsToDo[index];
                    // Per-account isolation: an exception adds one error and one done-with-errors
                    // count for this account, then the loop continues.
                    try
                    {
                        if (Cylerio.ASE.CommonLibrary.Constants.SimulateSocialMediaSending == false)
                        {
                            SocialMediaConfigSettings.Reset();
                            PostToFacebook(socialMediaAccount.FacebookInformation.PageAccessToken,
                                socialMediaAccount.FacebookInformation.PageId, postMessage);
                            job.AddSuccessfulItems(new List<SocialMediaAccount> { socialMediaAccount });
                        }
                        else
                        {
                            job.AddSuccessfulItems(new List<SocialMediaAccount> { socialMediaAccount });
                        }
                    }
                    catch (Exception exception)
                    {
                        var tempError = new AddressError(job.Id.ToString(), exception, "Social Media");
                        tempError.AddressList.Add(socialMediaAccount.UniqueIdentifier);
                        job.AddError(tempError, false);
                        job.IncreaseDoneWithErrorListCount(1);
                    }
                }
            }
            catch (Exception exception)
            {
                // Unlike the per-account errors, these entries identify accounts as
                // Kind:PostInformation rather than UniqueIdentifier.
                var error = new AddressError(job.Id.ToString(), exception.Message, "Social Media");
                foreach (var addressToDo in jobsToDo)
                    error.AddressList.Add(addressToDo.Kind + ":" + addressToDo.PostInformation);
                job.AddError(error, false);
                job.IncreaseDoneWithErrorListCount(jobsToDo.Count);
            }
        }

        /// <summary>
        /// Two round trips: the current token is exchanged first, and the exchanged user token is
        /// then used to read the page token.
        /// </summary>
        public string RefreshPageAccessToken(string currentAccessToken)
        {
            var userAccessToken = RefreshAccessToken(currentAccessToken);
            return GetPageAccessToken(userAccessToken);
        }

        public string GetPageAccessToken(string userAccessToken)
        {
            var facebookClient = new FacebookClient { AccessToken = userAccessToken };
            var parameters = new Dictionary<string, object>();
            var accounts = facebookClient.Get("/me/accounts", parameters) as JsonObject;
            // Returns the access token of the first page listed under data; when the list is
            // empty, the result is an empty string.
            foreach (var account in JArray.Parse(accounts["data"].ToString()))
            {
                return account["access_token"].ToString();
            }
            return string.Empty;
        }

        public string RefreshAccessToken(string currentAccessToken)
        {
            var facebookClient = new FacebookClient();
            var parameters = new Dictionary<string, object>();
            parameters["client_id"] = SocialMediaApp.FacebookApiKey;
            parameters["grant_type"] = "fb_exchange_token";
            parameters["client_secret"] = SocialMediaApp.FacebookApiSecret;
            parameters["fb_exchange_token"] = currentAccessToken;
            // Uses the fb_exchange_token grant, authenticated with the app's Facebook key and
            // secret.
            var result = facebookClient.Get("/oauth/access_token", parameters) as JsonObject;
            return result["access_token"].ToString();
        }

        public static void PostToFacebook(string pageAccessToken, string pageId, Dictionary<string, object> message)
        {
            var fb = new FacebookClient(pageAccessToken);
            // Targets the page's feed edge, so pageId 123 gives /123/feed; the post response is
            // logged as text.
            var url = string.Format("/{0}/feed", pageId);

            var postId = fb.Post(url, message).ToString();
            Logger.LogInformation(postId);
        }
    }
}
