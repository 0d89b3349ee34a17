/*
 * Retweets the job's message from each social media account in a batch, using LinqToTwitter with
 * the app's consumer key and the account's tokens. Each account gets its own attempt loop. A
 * successful retweet marks the account successful. A WebException wrapped as the inner exception
 * either stops at once on a protocol error or asks SocialMediaConfigSettings.Retry whether to try
 * again. Every failed attempt adds an error entry, but an account is counted as done with errors
 * only once, when it finally stops.
 */
using System;
using System.Collections.Generic;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.CommonLibrary.Logging;
using LinqToTwitter;


namespace Cylerio.ASE.ServerCode.Social_Media
{
    public class TwitterManager : SocialMediaBaseManager
    {
        public override void DoJob(Job<SocialMediaAccount> job)
        {
            // At most 500 accounts per call; an empty batch returns without touching the job.
            var jobsToDo = job.GetItemsToDo(500);
            if (jobsToDo.Count < 1)
                return;

            try
            {
                // Passed unchanged to Retweet for every account; if the job is not a
                // SocialMediaJob, this throws and the outer catch charges the whole batch.
                var post = (job as SocialMediaJob).Message;
                for (var index = 0; index < jobsToDo.Count; index++)
                {
                    var socialMediaAccount = jobsToDo[index];
                    try
                    {
                        if (Cylerio.ASE.CommonLibrary.Constants.SimulateSocialMediaSending == false)
                        {
                            // Reset runs once per account, before its first attempt; the Retry
                            // call below then decides whether further attempts are made.
                            SocialMediaConfigSettings.Reset();

                            var retry = true;
                            while (retry)
                            {
                                // Credentials are rebuilt on each attempt from the account's
                                // current token fields.
                                var twitterInformation = socialMediaAccount.TwitterInformation;

                                var auth = new SingleUserAuthorizer
                                {
                                    Credentials = new InMemoryCredentials
                                    {
                                        ConsumerKey = SocialMediaApp.TwitterConsumerKey,
                                        ConsumerSecret = SocialMediaApp.TwitterConsumerSecret,
                                        OAuthToken = twitterInformation.AccessToken,
                                        AccessToken = twitterInformation.AccessTokenSecret
                                    }
                                };

                                using (var twitterContext = new TwitterContext(auth))
                                {
                                    try
                                    {
                                        var retweetStatus = twitterContext.Retweet(post);

                                        Logger.LogInformation(retweetStatus.ToString());
                                        job.AddSuccessfulItems(new List<SocialMediaAccount> { socialMediaAccount });
                                        // Clearing retry ends the loop after the first successful
                                        // retweet.
                                        retry = false;
                                    }
                                    catch (Exception exception)
                                    {
                                        Logger.LogException(exception);
                                        // One error entry per failed attempt: an account that
                                        // fails three times gets three entries but only one
                                        // done-with-errors count.
                                        var tempError = new AddressError(job.Id.ToString(), exception, "Social Media");
                                        tempError.AddressList.Add(socialMediaAccount.Kind + ":" + socialMediaAccount.PostInformation);
                                        job.AddError(tempError, false);

                                        // Example: a timeout whose Retry returns true loops again,
                                        // while a later Retry returning false counts the account
                                        // once; a ProtocolError stops without consulting Retry.
                                        if (exception.InnerException is System.Net.WebException webException)
                                        {
                                            if (webException.Status == System.Net.WebExceptionStatus.ProtocolError)
                                                retry = false;
                                            else
                                                retry = SocialMediaConfigSettings.Retry();
                                            if (retry == false)
                                                job.IncreaseDoneWithErrorListCount(1);
                                        }
                                        else
                                        {
                                            // Any other exception is final on the first attempt.
                                            job.IncreaseDoneWithErrorListCount(1);
                                            retry = false;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Simulation marks each account successful without contacting Twitter.
                            job.AddSuccessfulItems(new List<SocialMediaAccount> { socialMediaAccount });
                        }
                    }
                    catch (Exception exception)
                    {
                        // Catches failures outside the attempt's own catch, such as a null
                        // TwitterInformation or null settings, and counts the account once.
                        var tempError = new AddressError(job.Id.ToString(), exception, "Social Media");
                        tempError.AddressList.Add(socialMediaAccount.Kind + ":" + socialMediaAccount.PostInformation);
                        job.AddError(tempError, false);
                        job.IncreaseDoneWithErrorListCount(1);
                    }
                }
            }
            catch (Exception exception)
            {
                // Reached when processing cannot start, for example when the message cannot be
                // read; every account in the batch is then counted as done with errors.
                var error = new AddressError(job.Id.ToString(), exception.Message, "Social Media");
                foreach (var addressToDo in jobsToDo)
                    error.AddressList.Add(addressToDo.Kind + ":" + addressToDo.PostInformation);
                job.AddError(error, false);
                job.IncreaseDoneWithErrorListCount(jobsToDo.Count);
            }
        }
    }
}
